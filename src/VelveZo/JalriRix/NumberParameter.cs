using System;
using VelveZo.Core;

namespace VelveZo.JalriRix {
	public class NumberParameter : Parameter
    {
    public NumberParameter(string paramName) : base(paramName) {
      // Boxed as float so floatValue's unboxing cast works; a boxed int in _value would throw
      // there.
      _value = 0f;
    }

    public float floatValue
    {
      get { return (float)_value; }
      set { _value = value; }
    }

    /// <summary>
    /// Gets the type of the raw value.
    /// </summary>
    /// <value>The type of the raw value.</value>
    public override Type rawValueType {
			get { return typeof(float); }
		}

		/// <summary>
		/// Seralizes the parameter
		/// </summary>
		/// <returns>The DataHelper with the parameters serialized</returns>
		public override DataHelper ToData() {
			DataHelper dict = base.ToData();
			dict.SetValue<float>(KEY_PARAMETER_VALUE, (float)_value);
			return dict;
		}

		/// <summary>
		/// Loads the parameter
		/// </summary>
		/// <param name="data">Data.</param>
		protected override void LoadValueFromDict(DataHelper data) {
			// Read through GetFloat, with 0 as the fallback when the key is absent.
			_value = data.GetFloat(KEY_PARAMETER_VALUE, 0f);
		}
	}
}
