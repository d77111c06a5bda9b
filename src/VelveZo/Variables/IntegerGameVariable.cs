/*
 * Integer variable asset whose serialized default seeds each IntegerGameVariableState it creates;
 * its editor drawing hooks draw nothing and report an 18-unit height.
 */
using UnityEngine;

namespace VelveZo.Variables {
	public class IntegerGameVariable : GameVariable {
		[SerializeField] private int _default = 0;

		public int GetDefault() { return _default; }
		public void SetDefault(int value) { _default = value; }

		public override GameVariableState CreateState(string id) {
			return new IntegerGameVariableState(id, _default);
		}

		public override void DrawEditor(Rect rect) {

		}

		public override void DrawSaveEditor(Rect rect, GameVariableState state) {

		}

		public override float GetEditorHeight() {
			return 18f;
		}
	}
}
