/*
 * Tracks Player-tagged colliders inside this trigger volume and reports only the first arrival and
 * the last departure. OnEnter fires when the tracked list goes from empty to one. OnExit fires
 * when it goes from one to empty. A collider that is already tracked is ignored if it enters
 * again.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VelveZo.Triggers
{
	public class CollisionTrigger : EventSender 
	{
		[HideInInspector][SerializeField] private MessageEvent OnEnter = new MessageEvent();
		[HideInInspector][SerializeField] private MessageEvent OnStay = new MessageEvent();
		[HideInInspector][SerializeField] private MessageEvent OnExit = new MessageEvent();

		private List<Collider> _currentCollides = new List<Collider>();

		public override List<VelveZoBaseEvent> senders
		{
			get
			{
				return new List<VelveZoBaseEvent> {OnEnter, OnStay, OnExit};
			}
		}

		protected override void OnSetOwners()
		{
			OnEnter.SetOwnerInfo ("OnEnter", this, new Vector3 (25, 0, 0));
			OnStay.SetOwnerInfo ("OnStay", this, new Vector3 (25, -25, 0));
			OnExit.SetOwnerInfo ("OnExit", this, new Vector3 (25, -50, 0));
		}

		private void OnTriggerEnter(Collider other)
		{
			// Example: A enters and fires OnEnter, and then B enters silently. A leaving fires
			// nothing, and B leaving fires OnExit.
			if (other.CompareTag ("Player") && !_currentCollides.Contains (other))
			{
				if (_currentCollides.Count == 0)
					OnEnter.Trigger ();

				_currentCollides.Add (other);
			}
		}

		private void OnTriggerExit(Collider other)
		{
			// A destroyed (null) collider gets through so OnDisable can still clear it.
			if (other == null || other.CompareTag ("Player"))
			{
				// OnExit fires before the removal, while the count still reads 1.
				if (_currentCollides.Count > 0 && _currentCollides.Contains (other))
				{
					if (_currentCollides.Count == 1)
						OnExit.Trigger ();
					_currentCollides.Remove (other);
				}
			}
		}

		private void OnDisable()
		{
			// Every tracked collider leaves, so OnExit fires once and a later entry fires OnEnter.
			for (int i = _currentCollides.Count - 1; i >= 0; i--)
				OnTriggerExit (_currentCollides [i]);
		}
	}
}
