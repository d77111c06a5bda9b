/*
 * Moves its object by a scaled share of the environment rig camera's movement in the x/y plane.
 * Awake records the start position and the camera origin from the first environment rig found. The
 * position is recomputed in each Update and before each render. Absolute mode places the object at
 * its start plus the offset scaled by parallaxMultiplier. Relative mode adds each step's scaled
 * movement and advances the stored origin.
 */
using UnityEngine;

public class Parallax : MonoBehaviour {

	public float scaleRatio;
	public float zoomRatio;
	public float zoomOffset;

	public bool relative = false;

	Vector3 _initPos = Vector3.zero;
	Vector3 _cameraOrigin = Vector3.zero;

	public Transform cameraAnchor;
	private Camera environmentCamera;

	public Vector3 parallaxMultiplier = Vector3.zero;

	private void Awake()
	{
		_initPos = transform.position;

        // Without a rig or its camera, nothing moves.
        RalraniaEnvironmentRig rig = FindObjectOfType<RalraniaEnvironmentRig>();
        if (rig)
        {
            environmentCamera = rig.RigCamera;
        }

        if (environmentCamera != null)
		{
			_cameraOrigin = environmentCamera.transform.position;
			Debug.Log("Environment camera is " + environmentCamera.name);
		}
		else
		{
			Debug.LogError("environmentCamera is not set! Parallax will not work.");
		}
    }

	private void Update()
	{
		UpdatePosition();
	}

	void OnWillRenderObject()
	{
		UpdatePosition();
	}
	
	//only moves object when camera moves
	public void UpdatePosition () {
		
		if(environmentCamera != null)
		{
            if (relative) { //if relative is true, just move by the same amount the camera moves in world space
                Vector3 offset = environmentCamera.transform.position - _cameraOrigin;
                // z is dropped so that moving the camera in depth does not shift the layer.
                offset.z = 0;

                transform.position += Vector3.Scale(offset, parallaxMultiplier);

                // Advancing the origin stops the second call in each frame (from Update and from
                // the render callback) from counting the same motion twice.
                _cameraOrigin = environmentCamera.transform.position;
            }
            else { //if relative is false, calculate where the thing should have moved in space and put it there in 1 move
                Vector3 cameraOffset = GetCameraOffset();
                // With multiplier (0.5, 0.5, 0) and the camera 4 units right of its origin, the
                // object sits 2 units right of where it started.
                Vector3 targetPosition = _initPos + Vector3.Scale(cameraOffset, parallaxMultiplier);

                transform.position = targetPosition;
            }
		}
	}

	Vector3 GetCameraOffset()
	{
		Vector3 cameraOffset;
		// With an anchor, the offset is measured from the anchor rather than from the camera's
		// start; a camera at (10, 0) and an anchor at (6, 0) give (4, 0).
		if (cameraAnchor == null)
		{
			cameraOffset = environmentCamera.transform.position - _cameraOrigin;
		}
		else
		{
			cameraOffset = environmentCamera.transform.position - cameraAnchor.position;
		}
		cameraOffset.z = 0;
		return cameraOffset;
	}

	public void OnDrawGizmosSelected () {
		if(environmentCamera != null)
		{
			Gizmos.color = Color.yellow;
			
			Gizmos.DrawLine(environmentCamera.transform.position, _cameraOrigin);
			Gizmos.DrawSphere(environmentCamera.transform.position, 0.2f);
		}
		
		Gizmos.color = Color.cyan;
		
		Gizmos.DrawSphere(_initPos, 0.2f);
		Gizmos.DrawSphere(transform.position, 0.2f);
		
		Gizmos.DrawLine(_initPos, transform.position);
	}
}
