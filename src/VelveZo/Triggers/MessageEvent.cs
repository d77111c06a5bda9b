/*
 * Holds message receivers and runs each one, in list order and without a payload, when Trigger is
 * called. Connect adds a receiver only if it is absent, and Remove drops it only if it is present.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VelveZo.Triggers
{
	[System.Serializable]
	public class MessageEvent : VelveZoBaseEvent
	{
		public List<MessageReceiver> targets = new List<MessageReceiver> ();

		public void Trigger()
		{
			foreach (MessageReceiver r in targets)
			{
				r.Execute ();
			}
		}

		public override List<VelveZoBaseEventReceiver> GetAllReceivers()
		{
			// Built fresh on each call, so the caller's list is separate from targets.
			List<VelveZoBaseEventReceiver> receivers = new List<VelveZoBaseEventReceiver>();
			foreach (MessageReceiver r in targets)
			{
				receivers.Add (r);
			}

			return receivers;
		}

		public override void Connect(VelveZoBaseEventReceiver receiver)
		{
			// Throws for a receiver that is not a MessageReceiver.
			MessageReceiver mr = (MessageReceiver)receiver;
			if (!targets.Contains (mr))
				targets.Add (mr);
		}

		public override void Remove(VelveZoBaseEventReceiver receiver)
		{
			MessageReceiver mr = (MessageReceiver)receiver;
			if (targets.Contains (mr))
				targets.Remove (mr);
		}
	}
}
