/*
 * Scales the given transform's offset from centerPoint per axis. With the center at the origin and
 * scaleX 0.5, x 10 becomes 5. Without centerPoint nothing changes.
 */
using UnityEngine;

namespace VelveZo.CameraRig{
	public class CameraNodeParallax : CameraNode{
		public Transform centerPoint;
		public float scaleX = 1f;
		public float scaleY = 1f;
		public float scaleZ = 1f;
		
		public Vector3 scaleFromCenter{
			get{ return new Vector3(scaleX, scaleY, scaleZ); }
		}
		
		protected override void UpdatePosition(Transform inputTransform, float delta){
			if(centerPoint != null) inputTransform.position = centerPoint.position + Vector3.Scale(inputTransform.position - centerPoint.position, scaleFromCenter);
		}
	}
}
