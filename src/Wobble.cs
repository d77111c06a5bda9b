using UnityEngine;

public class Wobble : MonoBehaviour {

    public float wobbleSpeed;
    public float wobbleAmount;
    public Vector3 wobbleAxis = Vector3.back;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        // Overwrites the whole rotation each frame. The angle swings between -wobbleAmount and
        // +wobbleAmount degrees.
        transform.rotation = Quaternion.AngleAxis(Mathf.Sin(Time.time * wobbleSpeed) * wobbleAmount, wobbleAxis);
	}
}
