/*
 * Runtime bool value that reads as 1, 1f or "True" when true and as 0, 0f or "False" when false;
 * the numeric setters treat any non-zero value as true.
 */
using UnityEngine;

namespace VelveZo.Variables {
	public class BooleanGameVariableState : GameVariableState {
		private bool value;

		public BooleanGameVariableState(string _id, bool v) : base(_id) {
			value = v;
		}

		public override float EvaluateFloat() {
			return (value ? 1f : 0f);
		}

		public override int EvaluateNumber() {
			return (value ? 1 : 0);
		}

		public override bool EvaluateState() {
			return value;
		}

		public override string EvaluateString() {
			return value.ToString();
		}

		public override void SetFloat(float val) {
			value = (val != 0f);
		}

		public override void SetNumber(int val) {
			value = (val != 0);
		}

		public override void SetState(bool val) {
			value = val;
		}

		/// <summary>
		/// Any non-empty text is true, including "False" or "0"; only null or empty gives false.
		/// </summary>
		public override void SetString(string val) {
			value = !string.IsNullOrEmpty(val);
		}

		public override void Load(GameVariableSavedState savedState) {
			// On unparsable data TryParse leaves value false, not the variable's default.
			bool.TryParse(savedState.data, out value);
		}

		public override GameVariableSavedState Save() {
			// bool.ToString writes "True" or "False", which bool.TryParse in Load reads back.
			return new GameVariableSavedState(id, value.ToString());
		}
	}
}
