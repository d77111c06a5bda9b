/*
 * Sets the rig camera's orthographic size to orthoSize on each update, and also when simulated in
 * the editor.
 */
using UnityEngine;

namespace VelveZo.CameraRig{
	public class CameraNodeSetOrtho : CameraNode{
		public float orthoSize = 10f;
		
		public override bool simulateInEditor{
			get{ return true; }
		}
		
		protected override void UpdatePosition(Transform inputTransform, float delta){
			cameraRig.orthSize = orthoSize;
		}
	}
}
