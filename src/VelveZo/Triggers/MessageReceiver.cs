/*
 * Input endpoint that runs one parameterless bound action.
 */
using UnityEngine;
using UnityEngine.Events;

namespace VelveZo.Triggers
{
	public class MessageReceiver : VelveZoBaseEventReceiver
	{
		private UnityAction _action;
		private bool _atomicLock = false;

		public void Bind(UnityAction action)
		{
			// A repeat bind is ignored without any log, and the first action is kept.
			if (_action != null)
			{
				return;
			}
			_action = action;
		}

		public void Execute() 
		{
			_atomicLock = true;
			_action.Invoke ();
			_atomicLock = false;
		}
	}
}
