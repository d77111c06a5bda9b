using VelveZo.Core;

namespace VelveZo.JalriRix {
	/// <summary>
	/// Carries a ScriptThreadMetaData at runtime; ToData writes none of it and loading reads
	/// nothing back.
	/// </summary>
	public class MetaDataParameter : Parameter {
		private ScriptThreadMetaData _metaData;

		/// <summary>
		/// Initializes a new instance of the <see cref="MetaDataParameter"/> class.
		/// </summary>
		/// <param name="pName">P name.</param>
		public MetaDataParameter(string pName) : base(pName) {

		}

		public ScriptThreadMetaData metaData {
			get { return _metaData; }
			set {
				_metaData = value;
				// Kept in step with _value so the base value field holds the same object.
				_value = _metaData;
			}
		}

		/// <summary>
		/// Seralizes the parameter
		/// </summary>
		/// <returns>The DataHelper with the parameters serialized</returns>
		public override DataHelper ToData() {
			return base.ToData();
		}

		/// <summary>
		/// Loads the parameter
		/// </summary>
		/// <param name="data">Data.</param>
		protected override void LoadValueFromDict(DataHelper data) {

		}
	}
}
