/*
 * Exposes one collision input and hands each collider it receives to onTriggered. CreateInputs,
 * run from OnValidate, makes the input asset once. Awake binds that input to Process, so it must
 * already exist.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

namespace VelveZo.Triggers
{
	public class CollisionForwarder : EventReceiver 
	{
		[SerializeField][HideInInspector] private CollisionReceiver In;

		public UnityAction<Collider> onTriggered;

		public override List<VelveZoBaseEventReceiver> receivers
		{
			get
			{
				return new List<VelveZoBaseEventReceiver> {In};
			}
		}

		public override void BindInputs()
		{
			In.Bind (Process);
		}

		public override void CreateInputs()
		{
			if (In == null)
			{
				In = ScriptableObject.CreateInstance<CollisionReceiver> ();
				In.name = "In";
				In.SetOwnerMetadata (this, new Vector3 (-26, 0, 0));
			}
		}

		private void Process(Collider col)
		{
			// onTriggered must be assigned before the first collision arrives.
			onTriggered.Invoke (col);
		}
	}
}
