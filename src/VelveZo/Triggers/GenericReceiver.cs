/*
 * Typed input endpoint that runs the one action its owner bound.
 */
using UnityEngine;
using UnityEngine.Events;

namespace VelveZo.Triggers
{
	public class GenericReceiver<T> : VelveZoBaseEventReceiver
	{
		private UnityAction<T> _action;
		private bool _atomicLock = false;

		public void Bind(UnityAction<T> action)
		{
			// Later binds log an error and leave the first action bound. Execute needs an action
			// to be bound first.
			if (_action != null)
			{
				Debug.LogError ("Trying to bind a bound receiver! Only the owner should bind its own receiver.");
				return;
			}
			_action = action;
		}

		public void Execute(T val)
		{
			_atomicLock = true;
			_action.Invoke (val);
			_atomicLock = false;
		}
	}
}
