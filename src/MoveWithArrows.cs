using UnityEngine;

public class MoveWithArrows : MonoBehaviour
{
	public Vector3 Increment;
	int offset;
	Vector3 velocity;

	// Use this for initialization
	void Start()
	{

		velocity = Vector3.zero;
	}

	// Update is called once per frame
	void Update()
	{

		// Left moves the target one Increment in the positive direction and Right moves it one in
		// the negative direction.
		if (Input.GetKeyDown(KeyCode.LeftArrow))
		{
			offset++;
		}
		else if (Input.GetKeyDown(KeyCode.RightArrow))
		{
			offset--;
		}

		// The target is absolute, not relative. Example: offset 2 with Increment (1,0,0) gives
		// local position (2,0,0), reached by SmoothDamp over about 0.1 s.
		var targetPos = Increment * offset;


		transform.localPosition = Vector3.SmoothDamp(transform.localPosition, targetPos, ref velocity, 0.1f);
	}


}
