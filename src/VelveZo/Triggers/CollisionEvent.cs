/*
 * Holds collision receivers and passes a collider to each one in list order when triggered.
 * Connect and Remove keep the list free of duplicates.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VelveZo.Triggers
{
	[System.Serializable]
	public class CollisionEvent : VelveZoBaseEvent
	{
		public List<CollisionReceiver> targets = new List<CollisionReceiver>();

		public void Trigger(Collider col)
		{
			foreach (CollisionReceiver r in targets)
			{
				r.Execute (col);
			}
		}

		/// <summary>
		/// Returns a new list, so callers can change it without touching targets.
		/// </summary>
		public override List<VelveZoBaseEventReceiver> GetAllReceivers()
		{
			List<VelveZoBaseEventReceiver> receivers = new List<VelveZoBaseEventReceiver>();
			foreach (CollisionReceiver r in targets)
			{
				receivers.Add (r);
			}

			return receivers;
		}

		public override void Connect(VelveZoBaseEventReceiver receiver)
		{
			// The cast throws if a receiver of another type is passed.
			CollisionReceiver cr = (CollisionReceiver)receiver;
			if (!targets.Contains (cr))
				targets.Add (cr);
		}

		public override void Remove(VelveZoBaseEventReceiver receiver)
		{
			CollisionReceiver cr = (CollisionReceiver)receiver;
			if (targets.Contains (cr))
				targets.Remove (cr);
		}
	}
}
