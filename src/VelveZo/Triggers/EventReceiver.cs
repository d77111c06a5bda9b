/*
 * Base for components that only take inputs. They expose an empty sender list, and the sealed
 * OnSetOwners records no sender ownership.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VelveZo.Triggers
{
	public abstract class EventReceiver : EventBehaviour
	{
		private List<VelveZoBaseEvent> _dummyList = new List<VelveZoBaseEvent>();

		public override List<VelveZoBaseEvent> senders { get { return _dummyList; } }

		protected sealed override void OnSetOwners() {}
	}
}
