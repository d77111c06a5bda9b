using System;
using VelveZo.Core;
using UnityEngine;

namespace VelveZo.JalriRix {
	public class EnumParameter : Parameter {
		/// <summary>
		/// Stays typeof(Enum) until Initialize or a load sets the concrete enum type.
		/// </summary>
		private Type _enumType = typeof(Enum);

		public EnumParameter(string paramName)
			: base(paramName) {
		}
		/// <summary>
		/// Gets the type of the raw value.
		/// </summary>
		/// <value>The type of the raw value.</value>
		public override Type rawValueType {
			get {
				return _enumType;
			}
		}
		/// <summary>
		/// Gets the Enumeration's value.
		/// </summary>
		/// <remarks>
		/// You can use utility functions such as Enum.GetName() for your purpose here.
		/// </remarks>
		/// <value>The enum value.</value>
		public Enum enumValue {
			get {
				return (Enum)value;
			}
		}
		/// <summary>
		/// Seralizes the parameter
		/// </summary>
		/// <returns>The DataHelper with the parameters serialized</returns>
		public override DataHelper ToData() {
			DataHelper dict = base.ToData();

			if ( value == null ) {
				value = Enum.ToObject(_enumType, 0);
			}

			// Both the member name and its number are saved; loading tries the name first and
			// falls back to the number.
			dict.SetValue<string>("sVal", Enum.GetName(value.GetType(), value));
			dict.SetValue<int>("iVal", (int)value);
			dict.SetValue<string>(KEY_PARAMETER_TYPE, _enumType.AssemblyQualifiedName);
			return dict;
		}
		/// <summary>
		/// Initializes the Enumeration parameter with an explicit Enum Type
		/// </summary>
		/// <param name="enumType">An Enum Type representing the type of enum that this parameter will accept</param>
		public void Initialize(Type enumType) {
			_enumType = enumType;
		}

		/// <summary>
		/// Loads the parameter
		/// </summary>
		/// <param name="data">Data.</param>
		protected override void LoadValueFromDict(DataHelper data) {
			string s = data.GetValue<string>("sVal", string.Empty);
			// Type.GetType on a name without assembly resolves only types in the calling assembly
			// or mscorlib; an older save's name of another assembly's enum keeps the type it has.
			_enumType = Type.GetType(data.GetValue<string>(KEY_PARAMETER_TYPE, string.Empty)) ?? _enumType;

			try {
				// Parsing by name lets renumbered members still load; any failure uses the saved
				// integer instead.
				value = Enum.Parse(_enumType, s);
			}
			catch ( Exception ) {
				value = Enum.ToObject(_enumType, data.GetValue<int>("iVal", 0));
			}

		}
	}
}
