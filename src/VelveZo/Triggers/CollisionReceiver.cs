/*
 * Input endpoint that runs the single collider action bound to it.
 */
using UnityEngine;
using UnityEngine.Events;

namespace VelveZo.Triggers
{
	public class CollisionReceiver : VelveZoBaseEventReceiver
	{
		private UnityAction<Collider> _action;
		private bool _atomicLock = false;

		public void Bind(UnityAction<Collider> action)
		{
			// A second bind is refused with an error, and the first action stays.
			if (_action != null)
			{
				Debug.LogError ("Trying to bind a bound receiver! Only the owner should bind its own receiver.");
				return;
			}
			_action = action;
		}

		public void Execute(Collider col)
		{
			_atomicLock = true;
			// Needs a bound action before it can run.
			_action.Invoke (col);
			_atomicLock = false;
		}
	}
}
