/*
 * Sets the rotation every frame, in edit mode too, to face world -Z, or +Z when away is set.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class FaceCamera : MonoBehaviour {
	public bool away;
	void Update () {
		transform.rotation = Quaternion.LookRotation(away?Vector3.forward:-Vector3.forward);
	}
}
