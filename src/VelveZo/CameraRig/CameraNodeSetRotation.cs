/*
 * Sets the rig's local roll about z to rotation degrees, and also when simulated in the editor.
 */
using UnityEngine;

namespace VelveZo.CameraRig{
	public class CameraNodeSetRotation : CameraNode{
		
		public float rotation;
		
		public override bool simulateInEditor{
			get{ return true; }
		}
		
		protected override void UpdatePosition(Transform inputTransform, float delta){
			// The proxy is a child of the rig, so rotating the rig would carry it along. Restoring
			// its world position keeps it in place.
			Vector3 position = inputTransform.position;
			cameraRig.transform.localRotation = Quaternion.AngleAxis(rotation, Vector3.forward);
			inputTransform.position = position;
		}
	}
}
