/*
 * Base for a variable's runtime value with a fixed id. Every value can be read and written as
 * bool, int, float or string, with each subclass doing the conversion, and Load and Save
 * round-trip it as text in a GameVariableSavedState.
 */
namespace VelveZo.Variables {
	public abstract class GameVariableState {
		private readonly string _id = string.Empty;

		public GameVariableState(string id_) {
			_id = id_;
		}
		public string id { get { return _id; } }
		
		public abstract bool EvaluateState();
		public abstract int EvaluateNumber();
		public abstract float EvaluateFloat();
		public abstract string EvaluateString();

		public abstract void SetState(bool val);
		public abstract void SetNumber(int val);
		public abstract void SetFloat(float val);
		public abstract void SetString(string val);

		public abstract void Load(GameVariableSavedState savedState);
		public abstract GameVariableSavedState Save();
	}
}
