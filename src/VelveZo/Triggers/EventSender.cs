/*
 * Base for components that only send events. By default they report no receivers and have nothing
 * to create or bind, though subclasses may override these.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VelveZo.Triggers
{
	public abstract class EventSender : EventBehaviour
	{
		private List<VelveZoBaseEventReceiver> _dummyList = new List<VelveZoBaseEventReceiver>();

		public override List<VelveZoBaseEventReceiver> receivers { get { return _dummyList; } }

		public override void BindInputs() {}
		public override void CreateInputs() {}
	}
}
