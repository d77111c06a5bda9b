/*
 * Boolean variable asset whose serialized default seeds each BooleanGameVariableState it creates;
 * its editor drawing hooks draw nothing and report an 18-unit height.
 */
using UnityEngine;

namespace VelveZo.Variables {
	public class BooleanGameVariable : GameVariable {
		[SerializeField] private bool _default = false;

		public bool GetDefault() { return _default; }
		public void SetDefault(bool value) { _default = value; }

		public override GameVariableState CreateState(string id) {
			return new BooleanGameVariableState(id, _default);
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
