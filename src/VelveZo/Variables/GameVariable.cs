using UnityEngine;

namespace VelveZo.Variables {
	/// <summary>
	/// Base asset for a variable; each bank state builds its own runtime state from it.
	/// </summary>
	public abstract class GameVariable : ScriptableObject {
		public abstract void DrawEditor(Rect rect);
		public abstract void DrawSaveEditor(Rect rect, GameVariableState state);
		public abstract float GetEditorHeight();

		public abstract GameVariableState CreateState(string id);

		/// <summary>
		/// Loading runs after CreateState, so saved data overrides the default whenever it parses.
		/// Empty data means "not saved" and keeps the default.
		/// </summary>
		public GameVariableState CreateState(GameVariableSavedState savedState) {
			GameVariableState gameVariableState = CreateState(savedState.id);
			if(!string.IsNullOrEmpty(savedState.data)) gameVariableState.Load(savedState);
			return gameVariableState;
		}

		public void Hide(bool hidden) {
			// Hides only from the inspector; the asset still serializes.
			hideFlags = hidden ? HideFlags.HideInInspector : HideFlags.None;
		}
	}
}
