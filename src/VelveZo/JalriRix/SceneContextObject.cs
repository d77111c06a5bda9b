using System;
using VelveZo.Core;
using UnityEngine;
using UnityEngine.Serialization;

namespace VelveZo.JalriRix 
{
	/// <summary>
	/// The SceneContextObject class is used for holding onto GameObjects and other references for a SceneContext. It's used by JalriRix to get and store scene objects.
	/// </summary>
	[Serializable]
	public class SceneContextObject : ISerializationCallbackReceiver
    {
		#region Instance Variables

		/// <summary>
		/// The scene object bound to this slot; Unity serializes it as a public field.
		/// </summary>
		public UnityEngine.Object obj;

		[SerializeField]
		private string _id = string.Empty;

		[SerializeField]
		private string _name = string.Empty;

		[SerializeField]
		[FormerlySerializedAs("_typeString")]
		private string _typ = string.Empty;

		/// <summary>
		/// Unity cannot serialize System.Type, so it is rebuilt from _typ after loading.
		/// </summary>
		private Type _type = typeof(UnityEngine.Object);

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="SceneContextObject"/> class.
		/// </summary>
		/// <param name="slot">Slot.</param>
		public SceneContextObject(SceneObjectSlot slot)
        {
			_id = slot.id;
			_name = slot.name;
			_type = slot.type;
			_typ = _type.AssemblyQualifiedName;
		}

		#region Properties

		public string id {
			get { return _id; }
		}

		public string name {
			get { return _name; }
		}

		public Type type {
			get { return _type; }
		}

		public bool isAssetType {
			get { return false; }
		}

		public string description {
			get { return string.Empty; }
		}

		#endregion
		#region Methods

		/// <summary>
		/// Only the name is refreshed; id, type and obj stay as they were.
		/// </summary>
		public void UpdateDescription(SceneObjectSlot slot) {
            _name = slot.name;
		}


		#endregion
		#region Unity Serialize

		/// <summary>
		/// Stores the type name before Unity serializes the object.
		/// </summary>
		public void OnBeforeSerialize() {
			// Stored assembly-qualified so the type resolves from any loaded assembly on reload.
			_typ = _type.AssemblyQualifiedName;
		}
		
		/// <summary>
		/// Restores the type from its stored name after Unity deserializes the object.
		/// </summary>
		public void OnAfterDeserialize() {
			_type = Type.GetType(_typ);

			// A type that no longer resolves falls back to UnityEngine.Object rather than staying
			// null.
			if ( _type == null ) {
				_type = typeof(UnityEngine.Object);
			}
		}

		#endregion
	}
}
