/*
 * Runtime values for one bank, one GameVariableState per entry id, created from the variables'
 * defaults or from a save blob. Entries without a variable get no state. The typed getters fall
 * back to false, 0, 0f or an empty string for unknown ids, and SaveState writes one saved state
 * per held id into a blob named by the bank's saveKey.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VelveZo.Variables {
	public class GameVariableBankState {
		// INSTANCE
		private GameVariableBank _bank = null;
		private Dictionary<string, GameVariableState> _variableStates = null;

		public GameVariableBankState(GameVariableBank inputBank) {
			_bank = inputBank;

			_variableStates = new Dictionary<string, GameVariableState>(_bank.variableCount);

			for(int i = 0; i < _bank.variableCount; i++) {
				GameVariableEntry entry = _bank.GetEntryAt(i);
				GameVariable variable = entry.variable;
				if(variable == null) { continue; }
				GameVariableState state = variable.CreateState(entry.id);
				// Dictionary.Add throws if two entries share an id.
				_variableStates.Add(entry.id, state);
			}
		}

		public GameVariableBankState(GameVariableBank inputBank, GameVariableSaveBlob saveBlob) {
			_bank = inputBank;

			_variableStates = new Dictionary<string, GameVariableState>(_bank.variableCount);

			for(int i = 0; i < _bank.variableCount; i++) {
				GameVariableEntry entry = _bank.GetEntryAt(i);
				GameVariable variable = entry.variable;
				if(variable == null) { continue; }
				// A missing saved id returns an empty-data state, which keeps the default.
				GameVariableSavedState savedState = saveBlob.RetrieveState(entry.id);
				// Saved ids with no matching entry are never read, so they are absent from the
				// next SaveState.
				GameVariableState state = variable.CreateState(savedState);
				_variableStates.Add(entry.id, state);
			}
		}

		public GameVariableState GetVariableStateByName(string name) {
			GameVariableEntry entry = _bank.GetEntryByName(name);
			// Resolves the name to an entry through the bank, then looks up that entry's id; null
			// when the name is unknown or the entry has no variable.
			if(entry != null && entry.variable != null) { return GetVariableStateFromID(entry.id); }
			return null;
		}

		public bool GetStateByID(string id) {
			GameVariableState state;
			if(_variableStates.TryGetValue(id, out state)) { return state.EvaluateState(); }
			return false;
		}

		public int GetNumberByID(string id) {
			GameVariableState state;
			if(_variableStates.TryGetValue(id, out state)) { return state.EvaluateNumber(); }
			return 0;
		}

		public float GetFloatByID(string id) {
			GameVariableState state;
			if(_variableStates.TryGetValue(id, out state)) { return state.EvaluateFloat(); }
			return 0f;
		}

		public string GetStringByID(string id) {
			GameVariableState state;
			if(_variableStates.TryGetValue(id, out state)) { return state.EvaluateString(); }
			return string.Empty;
		}

		public GameVariableSaveBlob SaveState() {
			// The blob is named by saveKey, which GameVariableStateManager uses to match it back
			// to this bank on load.
			GameVariableSaveBlob saveData = new GameVariableSaveBlob(_bank.saveKey);

			foreach(string key in _variableStates.Keys) {
				saveData.variableStates.Add(_variableStates[key].Save());
			}

			return saveData;
		}

		public GameVariableState GetVariableStateFromID(string id) {
			if(!_variableStates.ContainsKey(id)) { Debug.Log("GetVariableStateFromID: Could not find key " + id); }
			return _variableStates[id];
		}
	}
}
