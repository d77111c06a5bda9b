using UnityEngine;

namespace VelveZo.CameraRig{
	public class CameraNodeLetterboxZoom : CameraNode{
		public float amount = 1f;
		public float speed = 1f;
		
		private float _current;
		private float _zoomedSize;
		
		protected override void UpdatePosition(Transform inputTransform, float delta){
			// The size without the zoom: the size this node left, plus its zoom, unless something
			// has set the size since.
			float size = cameraRig.orthSize + (cameraRig.orthSize == _zoomedSize? _current : 0f);
			// Eases _current toward amount while the letterbox is on and back toward zero when it
			// is off, at speed units per second.
			if(Letterbox.main.isEnabled)_current = Mathf.MoveTowards(_current, amount, Time.deltaTime*speed);
			else _current = Mathf.MoveTowards(_current, 0f, Time.deltaTime*speed);
			_zoomedSize = cameraRig.orthSize = size - _current;
		}
	}
}
