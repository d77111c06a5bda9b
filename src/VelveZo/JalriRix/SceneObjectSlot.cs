/*
 * A serializable description of a scene object slot: its id, name, expected Type and a default
 * object. Unity does not serialize System.Type, so the type travels as its assembly-qualified name
 * in _typ. That name is written before serialization and resolved after it, falling back to
 * UnityEngine.Object when it no longer resolves.
 */
using System;
using VelveZo.Core;
using UnityEngine;
using UnityEngine.Serialization;

namespace VelveZo.JalriRix {
	[Serializable]
	public class SceneObjectSlot: ISerializationCallbackReceiver {
		#region Instance Variables

		[SerializeField]
		private UnityEngine.Object _def;

		[SerializeField]
		private string _id = string.Empty;

		[SerializeField]
		private string _name = string.Empty;

		private Type _type = typeof(UnityEngine.Object);

		/// <summary>
		/// FormerlySerializedAs lets data saved under the old field name _typeString load into
		/// _typ.
		/// </summary>
		[SerializeField]
		[FormerlySerializedAs("_typeString")]
		private string _typ = string.Empty;

		public SceneObjectSlot(string newID, string name, Type type, string description = "") {
			_id = newID;
			_name = name;
			_type = type;
			// type must be non-null, since reading AssemblyQualifiedName on null throws
			// NullReferenceException.
			_typ = type.AssemblyQualifiedName;
		}

		#endregion
		#region Properties

		public string id {
			get { return _id; }
		}

		public string name {
			get {
				return _name;
			}
			set {
			_name = value;
			}
		}

		public string description {
			// The description always reads as empty, and its setter discards the value.
			get { return string.Empty; }
			set { }
		}

		public Type type {
			get {
				return _type;
			}
			set {
				_type = value;
			}
		}

		public UnityEngine.Object defaultObj {
			get { return _def; }
			set { _def = value; }
		}

		#endregion
		#region Unity Serialize

		public void OnBeforeSerialize() {
			_typ = _type.AssemblyQualifiedName;
		}

		public void OnAfterDeserialize() {
			_type = Type.GetType(_typ);
			if ( _type == null ) {
				_type = typeof(UnityEngine.Object);
			}
		}

		#endregion
	}
}
