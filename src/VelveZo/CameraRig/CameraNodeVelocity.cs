/*
 * Smooths the incoming pose by chasing it from the recorded pose with a limited velocity. Each
 * update the gap to the incoming pose, scaled by decelerationFactor, sets the velocity to reach.
 * The current velocity moves toward it, either by a lerp or by a capped step, and is then clamped.
 * The recorded pose advances by that velocity, and rotation follows the same scheme with an
 * angular speed. With local set and a target present, positions are worked out in the target's
 * frame.
 */
using UnityEngine;

namespace VelveZo.CameraRig{
	public class CameraNodeVelocity : CameraNode{
		public float maxSpeed = 10f;
		public float acceleration = 10f;
		public float decelerationFactor = 1f;
		public bool lerpVelocity = true;
		public bool local = false;
		
		private Vector3 _currentVelocity = Vector3.zero;
		private float _currentAngularVelocity;
		
		/// <summary>
		/// Angular velocity restarts from zero on each activation, while linear velocity carries
		/// over.
		/// </summary>
		public override void OnActivated(){
			_currentAngularVelocity = 0;
		}
		
		protected override void UpdatePosition(Transform inputTransform, float delta){
			Vector3 positionDelta;
			Vector3 recordedPositionRef = this.recordedPosition;
			if(local && target != null){
				// InverseTransformVector ignores the target's position and applies only its
				// rotation and scale. The result is mapped back with TransformVector below.
				inputTransform.position = target.InverseTransformVector(inputTransform.position);
				recordedPositionRef = target.InverseTransformVector(this.recordedPosition);
			}
			positionDelta = inputTransform.position - recordedPositionRef;
			
			float angularDelta = Quaternion.Angle(inputTransform.rotation, recordedRotation);
			
			// The velocity to reach is in units per second, because it is later multiplied by
			// delta. For example, a gap of 4 with factor 1 asks for 4 per second, so the camera
			// slows as it closes in.
			Vector3 velocityToReach = positionDelta * decelerationFactor;
			float angularVelocityToReach = angularDelta * decelerationFactor;
			Vector3 newVelocity;
			float newAngularVelocity;
			
			if(lerpVelocity){
				newVelocity = Vector3.Lerp(_currentVelocity, velocityToReach, delta * acceleration);
				newAngularVelocity = Mathf.Lerp(_currentAngularVelocity, angularVelocityToReach, delta * acceleration);
			}
			else{
				newVelocity = Vector3.MoveTowards(_currentVelocity, velocityToReach, delta * acceleration);
				newAngularVelocity = Mathf.MoveTowards(_currentAngularVelocity, angularVelocityToReach, delta * acceleration);
			}
			
			// Length is the smallest of the eased speed, maxSpeed and the requested speed, so it
			// never exceeds what the gap asks for. A zero vector normalizes to zero and stays
			// zero.
			Vector3 limitedVelocity = newVelocity.normalized * Mathf.Min(newVelocity.magnitude, maxSpeed, velocityToReach.magnitude);
			_currentVelocity = limitedVelocity;
			_currentAngularVelocity = newAngularVelocity;
			
			// TransitionTo on another rig reads this value to carry the speed over.
			cameraRig.velocity = _currentVelocity;
			
			Vector3 inputPosition = recordedPositionRef + (_currentVelocity * delta);
			Quaternion inputRotation = Quaternion.RotateTowards(recordedRotation, inputTransform.rotation, _currentAngularVelocity * delta);
			if(local && target != null){
				inputPosition = target.TransformVector(inputPosition);
			}
			inputTransform.position = inputPosition;
			inputTransform.rotation = inputRotation;
		}
		
		/// <summary>
		/// Reads the rig's velocity, which TransitionTo copies from the previous rig and the cuts
		/// set to zero.
		/// </summary>
		protected override void OnReset(){
			_currentVelocity = cameraRig.velocity;
		}
	}
}
