/*
 * Serializable base for an event output. It records the owning component, a name and an offset,
 * and subclasses supply the receiver list and how receivers connect and disconnect. SetOwnerInfo
 * overwrites all three at once.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VelveZo.Triggers
{
	[System.Serializable]
	public abstract class VelveZoBaseEvent
	{
		[SerializeField][HideInInspector] private EventBehaviour _owner;
		[SerializeField][HideInInspector] private Vector3 _offset = Vector3.zero;
		[SerializeField][HideInInspector] private string _name = "unnamed";

		public EventBehaviour owner { get { return _owner; } }
		/// <summary>
		/// Converts the stored Vector3 to a Vector2, dropping z.
		/// </summary>
		public Vector2 offset { get { return _offset; } }
		public string name { get { return _name; } }

		/// <summary>
		/// Uses Unity's null check, so a destroyed owner also reads as invalid.
		/// </summary>
		public bool valid { get { return _owner != null; } }

		public abstract List<VelveZoBaseEventReceiver> GetAllReceivers();

		public abstract void Connect (VelveZoBaseEventReceiver receiver);
		public abstract void Remove (VelveZoBaseEventReceiver receiver);

		public void SetOwnerInfo(string name, EventBehaviour owner, Vector3 offset)
		{
			_name = name;
			_owner = owner;
			_offset = offset;
		}
	}
}
