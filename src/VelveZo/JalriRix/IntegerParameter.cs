using System;
using VelveZo.Core;
using UnityEngine;

namespace VelveZo.JalriRix {
	public class IntegerParameter : Parameter
    {
		/// <summary>
		/// Starts at a boxed 0 so intValue and ToData can unbox without a null check.
		/// </summary>
		public IntegerParameter(string paramName) : base(paramName) {
			_value = 0;
		}

		public int intValue {
      // The cast unboxes, so _value must hold a boxed int; a boxed float or long throws here.
      get { return (int)_value; }
      set { _value = value; }
    }

		/// <summary>
		/// Gets the type of the raw value.
		/// </summary>
		/// <value>The type of the raw value.</value>
		public override Type rawValueType {
			get { return typeof(int); }
		}

		/// <summary>
		/// Seralizes the parameter
		/// </summary>
		/// <returns>The DataHelper with the parameters serialized</returns>
		public override DataHelper ToData() {
			DataHelper dict = base.ToData();
			dict.SetValue<int>(KEY_PARAMETER_VALUE, (int)_value);
			return dict;
		}

		/// <summary>
		/// Loads the parameter
		/// </summary>
		/// <param name="data">Data.</param>
		protected override void LoadValueFromDict(DataHelper data) {
			// A missing key loads as 0, matching the constructor default.
			_value = data.GetValue<int>(KEY_PARAMETER_VALUE, 0);
		}
	}
}
