/*
 * Sender with two message outputs. OnStart is triggered from Unity's Start, which runs once for
 * the component.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VelveZo.Triggers
{
	public class StartTrigger : EventSender 
	{
		[HideInInspector][SerializeField] private MessageEvent OnStart = new MessageEvent();
		[HideInInspector][SerializeField] private MessageEvent OnGameStart = new MessageEvent();

		public override List<VelveZoBaseEvent> senders
		{
			get
			{
				return new List<VelveZoBaseEvent> {OnStart, OnGameStart};
			}
		}

		protected override void OnSetOwners()
		{
			OnStart.SetOwnerInfo ("OnStart", this, new Vector3 (25, 0, 0));
			OnGameStart.SetOwnerInfo ("OnGameStart", this, new Vector3 (25, -25, 0));
		}

		private void Start()
		{
			OnStart.Trigger ();
		}
	}
}
