using System;
using VelveZo.Core;

namespace VelveZo.JalriRix {
	public class StringParameter : Parameter
    {
        public StringParameter(string paramName) : base(paramName) {
          // Empty rather than null so a new parameter saves as an empty string.
          _value = string.Empty;
      }

      public string stringValue
      {
          // The cast yields null if _value is null and throws if it holds another type.
          get { return (string)_value; }
          set { _value = value; }
      }

      /// <summary>
      /// Gets the type of the raw value.
      /// </summary>
      /// <value>The type of the raw value.</value>
      public override Type rawValueType {
			get { return typeof(string); }
		}

		/// <summary>
		/// Seralizes the parameter
		/// </summary>
		/// <returns>The DataHelper with the parameters serialized</returns>
		public override DataHelper ToData() {
			DataHelper dict = base.ToData();
			dict.SetValue<string>(KEY_PARAMETER_VALUE, (string)_value);
			return dict;
		}

		/// <summary>
		/// Loads the parameter
		/// </summary>
		/// <param name="data">Data.</param>
		protected override void LoadValueFromDict(DataHelper data) {
			// A missing key loads as an empty string, the same as the constructor default.
			_value = data.GetValue<string>(KEY_PARAMETER_VALUE, string.Empty);
		}
	}
}
