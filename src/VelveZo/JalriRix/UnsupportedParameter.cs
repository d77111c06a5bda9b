using VelveZo.Core;
using UnityEngine;

namespace VelveZo.JalriRix {
	public class UnsupportedParameter : Parameter {
        private string _rawJson;

        // Used to hold unsupported data types, allowing for better version compatibility if old versions do not recognize the new types

        public UnsupportedParameter( string paramName ) : base( paramName ) {

        }

        /// <summary>
        /// The value is the raw JSON text; assigning a non-string throws InvalidCastException.
        /// </summary>
        public override object value {
			get {
				return _rawJson;
			}
			set {
				_rawJson = (string)value;
			}
        }

        public Parameter TryCreateParameter() {
            try {
              // Retries normal deserialization from the kept JSON; on any failure it logs and
              // returns itself, so callers always get a Parameter.
              return CreateParameterFromData(new DataHelper(_rawJson));
            } catch {
                Debug.LogError("Error re-trying deserialization of UnsupportedParameter.");
                return this;
            }            
        }

		/// <summary>
		/// Seralizes the parameter
		/// </summary>
		/// <returns>The DataHelper with the parameters serialized</returns>
		public override DataHelper ToData() {
			// The kept data is saved as it was loaded, so a version that knows its type can read it.
			return _rawJson == null ? base.ToData() : new DataHelper(_rawJson);
		}

		/// <summary>
		/// Loads the parameter
		/// </summary>
		/// <param name="data">Data.</param>
		protected override void LoadValueFromDict(DataHelper data) {

		}
	}
}
