/*
 * Adds a fixed offset to the given transform's position, in world axes or, when local is set,
 * turned through the camera rig's rotation and scale by TransformVector.
 */
using UnityEngine;

namespace VelveZo.CameraRig{
	public class CameraNodeOffset : CameraNode{
		public float offsetX;
		public float offsetY;
		public float offsetZ;
		public bool local = false;
		
		public Vector3 offset{
			get{ return new Vector3(offsetX, offsetY, offsetZ); }
			set{
				offsetX = value.x;
				offsetY = value.y;
				offsetZ = value.z;
			}
		}
		
		protected override void UpdatePosition(Transform inputTransform, float delta){
			if(local)inputTransform.position += cameraRig.transform.TransformVector(offset);
			else inputTransform.position += offset;
		}
	}
}
