using UnityEngine;

namespace VelveZo.CameraRig{
	/// <summary>
	/// One step of a CameraRig's chain. The rig stores nodes as typed JSON and hands each its rig on
	/// load; every update records the pose the node leaves, which later frames can start from.
	/// </summary>
	[System.Serializable]
	public abstract class CameraNode{
		public bool enabled = true;
		
		[System.NonSerialized] private CameraRig _cameraRig;
		private Vector3 _recordedPosition;
		private Quaternion _recordedRotation = Quaternion.identity;
		
		protected CameraRig cameraRig{
			get{ return _cameraRig; }
		}
		
		protected Transform target{
			get{ return _cameraRig.target; }
		}
		
		protected Vector3 recordedPosition{
			get{ return _recordedPosition; }
		}
		
		protected Quaternion recordedRotation{
			get{ return _recordedRotation; }
		}
		
		public virtual bool simulateInEditor{
			get{ return false; }
		}
		
		public void SetCameraController(CameraRig rig){
			_cameraRig = rig;
		}
		
		public virtual void OnAwake(){
		}
		
		public virtual void OnActivated(){
		}
		
		public void ResetTo(Vector3 position){
			_recordedPosition = position;
			_recordedRotation = _cameraRig.camRotation;
			OnReset();
		}
		
		protected virtual void OnReset(){
		}
		
		public void UpdatePositionTransform(Transform inputTransform, float delta){
			UpdatePosition(inputTransform, delta);
			_recordedPosition = inputTransform.position;
			_recordedRotation = inputTransform.rotation;
		}
		
		protected abstract void UpdatePosition(Transform inputTransform, float delta);
	}
}
