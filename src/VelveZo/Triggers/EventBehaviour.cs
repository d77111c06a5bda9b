/*
 * Base for components that expose event inputs (receivers) and outputs (senders). In the editor,
 * OnValidate creates inputs, and both Reset and OnValidate record ownership. At runtime, Awake
 * binds the inputs and then sets the owners.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VelveZo.Triggers
{
	public abstract class EventBehaviour : MonoBehaviour
	{
		public abstract List<VelveZoBaseEventReceiver> receivers { get; }
		public abstract void BindInputs ();
		public abstract void CreateInputs ();

		public abstract List<VelveZoBaseEvent> senders { get; }
		protected abstract void OnSetOwners();

		private void Awake()
		{
			BindInputs ();
			OnSetOwners ();
		}

		protected virtual void Reset()
		{
			OnSetOwners ();
		}

		protected virtual void OnValidate()
		{
			CreateInputs ();
			OnSetOwners ();
		}
	}
}
