/*
 * Owns one message input and an ordered list of message events. Each time the input fires, the
 * event at the current position is triggered and the position advances, so the outputs fire in
 * turn across successive inputs. SetSequencePosition moves the position directly.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VelveZo.Triggers
{
	/// <summary>
	/// Fires its events one after another each time its In input fires, then optionally repeats the
	/// last.
	/// </summary>
	public class SequenceSplitter : EventSender 
	{	
		[SerializeField][HideInInspector] private MessageReceiver In;

		public List<MessageEvent> sequence;
		public bool repeatFinal;

		private int _sequencePosition;

		public override List<VelveZoBaseEvent> senders
		{
			get 
			{ 
				// Copies the sequence into a new list on each call.
				List<VelveZoBaseEvent> evts = new List<VelveZoBaseEvent>();
				foreach (MessageEvent e in sequence)
				{
					evts.Add (e);
				}

				return evts;
			}
		}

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

		public void SetSequencePosition(int seqPos)
		{
			// Negative positions become 0. A position at or past the end behaves as a finished
			// sequence.
			_sequencePosition = Mathf.Max (0, seqPos);
		}

		private void Process()
		{
			// Example with three events and repeatFinal on: inputs fire events 1, 2 and 3, then
			// event 3 on every later input. With repeatFinal off, later inputs do nothing.
			if (_sequencePosition < sequence.Count)
			{
				sequence [_sequencePosition].Trigger ();
				_sequencePosition++;
			}
			else if (repeatFinal)
			{
				sequence [sequence.Count - 1].Trigger ();
			}
		}

		protected override void OnSetOwners()
		{
			int i = 0;
			foreach (MessageEvent evt in sequence)
			{
				i++;
				// Names run Event1, Event2 and so on, in list order.
				evt.SetOwnerInfo ("Event"+i, this, new Vector3 (25, 0, 0));
			}
		}
	}
}
