using System;
using VelveZo.Core;
using UnityEngine;

namespace VelveZo.JalriRix {
	/// <summary>
	/// Refers to a scene object only by an integer id and a type; value always reads null and
	/// ignores writes.
	/// </summary>
	public class UnityObjectParameter : Parameter {
		private static System.Random rand = new System.Random();
		private Type _objectType = typeof(UnityEngine.Object);
		private int _valueID = -1;

		public UnityObjectParameter(string paramName) : base(paramName) {
			_value = null;
			// The tag is the name plus a random five-digit suffix, e.g. "Target_48213".
			inputTag = paramName + "_" + rand.Next(10000, 99999);
		}

		/// <summary>
		/// Always takes its value from an input connection.
		/// </summary>
		public override bool useInput {
			get { return true; }
		}

		public override object value {
			get {
				return null;
			}

			set {}
		}

		/// <summary>
		/// Gets the type of the raw value.
		/// </summary>
		/// <value>The type of the raw value.</value>
		public override Type rawValueType {
			get { return _objectType; }
		}

		public void SetSpecificType(Type objType) {
			// Only UnityEngine.Object subclasses are accepted; null or any other type is logged
			// and the previous type kept.
			if ( objType != null && typeof(UnityEngine.Object).IsAssignableFrom(objType) ) {
				_objectType = objType;
			}
			else {
				Debug.LogError("INCORRECT CLASS TYPE FOR '" + name + "'! '" + objType + "' does not inherit from Object!");
			}
		}

		/// <summary>
		/// Seralizes the parameter
		/// </summary>
		/// <returns>The DataHelper with the parameters serialized</returns>
		public override DataHelper ToData() {
			DataHelper dict = base.ToData();
			// Saved assembly-qualified so Type.GetType can find the type in any loaded assembly.
			dict.SetValue<string>("vTyp", _objectType.AssemblyQualifiedName);
			dict.SetValue<int>(KEY_PARAMETER_VALUE, _valueID);
			return dict;
		}

		/// <summary>
		/// Loads the parameter
		/// </summary>
		/// <param name="data">Data.</param>
		protected override void LoadValueFromDict(DataHelper data) {
			Type t = Type.GetType(data.GetValue<string>("vTyp", string.Empty));
			// A missing or unresolvable type name falls back to UnityEngine.Object.
			_objectType = ( t == null ) ? typeof(UnityEngine.Object) : t;
			// -1 stands for no saved object id.
			_valueID = data.GetValue<int>(KEY_PARAMETER_VALUE, -1);
		}
	}
}
