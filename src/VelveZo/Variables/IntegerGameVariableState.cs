/*
 * Runtime int value that reads as itself, as a float, as true when non-zero and as decimal text.
 */
using UnityEngine;

namespace VelveZo.Variables {
	public class IntegerGameVariableState : GameVariableState {
		private int value;

		public IntegerGameVariableState(string _id, int v) : base(_id) {
			value = v;
		}

		public override float EvaluateFloat() {
			return value;
		}

		public override int EvaluateNumber() {
			return value;
		}

		public override bool EvaluateState() {
			return value != 0;
		}

		public override string EvaluateString() {
			return value.ToString();
		}

		public override void SetFloat(float val) {
			// Rounds to the nearest int, e.g. 2.6 gives 3 and -1.4 gives -1.
			value = Mathf.RoundToInt(val);
		}

		public override void SetNumber(int val) {
			value = val;
		}

		public override void SetState(bool val) {
			value = (val ? 1 : 0);
		}

		public override void SetString(string val) {
			// On failure TryParse writes 0, so unparsable text such as "abc" both logs an error
			// and sets the value to 0.
			if(!int.TryParse(val, out value)) {
				Debug.LogError("Could not parse int value from string: " + val);
			}
		}

		public override void Load(GameVariableSavedState savedState) {
			// Unparsable data gives 0, not the default.
			int.TryParse(savedState.data, out value);
		}

		public override GameVariableSavedState Save() {
			return new GameVariableSavedState(id, value.ToString());
		}
	}
}
