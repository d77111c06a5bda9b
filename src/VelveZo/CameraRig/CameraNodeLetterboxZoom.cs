using UnityEngine;

namespace VelveZo.CameraRig{
	public class CameraNodeLetterboxZoom : CameraNode{
		public float amount = 1f;
		public float speed = 1f;
		
		private float _current;
		
		protected override void UpdatePosition(Transform inputTransform, float delta){
			// Eases _current toward amount while the letterbox is on and back toward zero when it
			// is off, at speed units per second.
			if(Letterbox.main.isEnabled)_current = Mathf.MoveTowards(_current, amount, Time.deltaTime*speed);
			else _current = Mathf.MoveTowards(_current, 0f, Time.deltaTime*speed);
			
			inputTransform.position = inputTransform.position;
		}
	}
}
