/*
 * Typed event list. Trigger hands one value to each connected receiver of the same type argument,
 * in list order. Connect and Remove keep the list free of duplicates.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VelveZo.Triggers
{
	[System.Serializable]
	public class GenericEvent<T> : VelveZoBaseEvent
	{
		public List<GenericReceiver<T>> targets = new List<GenericReceiver<T>>();

		public void Trigger(T val)
		{
			foreach (GenericReceiver<T> r in targets)
			{
				r.Execute (val);
			}
		}

		public override List<VelveZoBaseEventReceiver> GetAllReceivers()
		{
			// Copies the targets, so changing the returned list leaves targets alone.
			return new List<VelveZoBaseEventReceiver> (targets.ToArray ());
		}

		public override void Connect(VelveZoBaseEventReceiver receiver)
		{
			// Throws on a receiver of another type.
			GenericReceiver<T> gr = (GenericReceiver<T>)receiver;
			if (!targets.Contains (gr))
				targets.Add (gr);
		}

		public override void Remove(VelveZoBaseEventReceiver receiver)
		{
			GenericReceiver<T> gr = (GenericReceiver<T>)receiver;
			if (targets.Contains (gr))
				targets.Remove (gr);
		}
	}
}
