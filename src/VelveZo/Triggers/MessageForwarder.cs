/*
 * Exposes one message input and calls onTriggered each time it fires. CreateInputs, run from
 * OnValidate, creates the input asset once. Awake binds it to Process, so the input has to exist
 * by then.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

namespace VelveZo.Triggers
{
	public class MessageForwarder : EventReceiver 
	{
		[SerializeField][HideInInspector] private MessageReceiver In;

		public UnityAction onTriggered;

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
				In = ScriptableObject.CreateInstance<MessageReceiver> ();
				In.name = "In";
				In.SetOwnerMetadata (this, new Vector3 (-26, 0, 0));
			}
		}

		private void Process()
		{
			// onTriggered must be assigned before the first message arrives.
			onTriggered.Invoke ();
		}
	}
}
