/*
 * ScriptableObject base for an event input. It stores its owning component and an offset, which
 * SetOwnerMetadata sets together.
 */
using UnityEngine;

namespace VelveZo.Triggers
{
	public abstract class VelveZoBaseEventReceiver : ScriptableObject
	{
		[SerializeField][HideInInspector] private EventBehaviour _owner;
		[SerializeField][HideInInspector] private Vector3 _offset = Vector3.zero;

		public EventBehaviour owner { get { return _owner; } }
		/// <summary>
		/// The z component is dropped when returned.
		/// </summary>
		public Vector2 offset { get { return _offset; } }

		/// <summary>
		/// A destroyed owner counts as null under Unity's comparison.
		/// </summary>
		public bool valid { get { return _owner != null; } }

		public void SetOwnerMetadata(EventBehaviour owner, Vector3 offset)
		{
			_owner = owner;
			_offset = offset;
		}
	}
}
