using System;
using VelveZo.Core;
using UnityEngine;

namespace VelveZo.JalriRix {

	public class Vector3Parameter : Parameter {
		public Vector3Parameter(string paramName) : base(paramName) {
			_value = Vector3.zero;
		}

		/// <summary>
		/// Gets the type of the raw value.
		/// </summary>
		/// <value>The type of the raw value.</value>
		public override Type rawValueType {
			get { return typeof(Vector3); }
		}

		public Vector3 vectorValue {
			get { return (Vector3)_value; }
			set { _value = value; }
		}

		/// <summary>
		/// Loads the parameter
		/// </summary>
		/// <param name="data">Data.</param>
		protected override void LoadValueFromDict(DataHelper data) {
			// Each component defaults to 0 when its key is missing, so partial data still loads.
			Vector3 newVector = new Vector3(
				data.GetFloat("x", 0f),
				data.GetFloat("y", 0f),
				data.GetFloat("z", 0f)
			);

			vectorValue = newVector;
		}

		public override DataHelper ToData() {
			DataHelper dict = base.ToData();

			// Saved as separate x, y and z floats, the same keys LoadValueFromDict reads.
			dict.SetValue<float>("x", vectorValue.x);
			dict.SetValue<float>("y", vectorValue.y);
			dict.SetValue<float>("z", vectorValue.z);
			return dict;
		}
	}
}
