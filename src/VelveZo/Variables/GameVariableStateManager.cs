/*
 * Holds save blobs and live bank states, both keyed by bank saveKey. A blob stays raw until its
 * bank is first read or written; GetBankState then turns it into a GameVariableBankState and drops
 * it from the loaded set, so each key is in at most one dictionary. ToSaveData returns untouched
 * blobs as loaded plus fresh saves of every live bank, which keeps the data of banks never used
 * this session. Banks with no blob start from their defaults.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VelveZo.Variables {
	public class GameVariableStateManager {
		// INSTANCE
		private Dictionary<string, GameVariableSaveBlob> _loadedData;
		private Dictionary<string, GameVariableBankState> _states = new Dictionary<string, GameVariableBankState>();

		// CONSTRUCTOR
		public GameVariableStateManager(List<GameVariableSaveBlob> saveData) {
			_loadedData = new Dictionary<string, GameVariableSaveBlob>();

			// When two blobs share a saveKey, the first is kept and later ones are logged and
			// skipped.
			for (int i = 0; i < saveData.Count; i++ ) {
				if(_loadedData.ContainsKey(saveData[i].saveKey)) {
					Debug.LogError("SAVE DATA LOAD PARTIAL FAIL: Variable tracker with key '" + saveData[i].saveKey + "' already exists!");
					continue;
				}

				_loadedData.Add(saveData[i].saveKey, saveData[i]);
			}
		}

		public GameVariableStateManager(GameVariableSaveBlob saveData) {
			_loadedData = new Dictionary<string, GameVariableSaveBlob>();
			_loadedData.Add(saveData.saveKey, saveData);
		}

		public GameVariableStateManager() {
			_loadedData = new Dictionary<string, GameVariableSaveBlob>();
		}

		public List<GameVariableSaveBlob> ToSaveData() {
			List<GameVariableSaveBlob> saveData = new List<GameVariableSaveBlob>();
			saveData.AddRange(_loadedData.Values);

			foreach(GameVariableBankState bankState in _states.Values) {
				saveData.Add(bankState.SaveState());
			}

			return saveData;
		}

		private GameVariableBankState GetBankState(GameVariableBank bank) {
			if(bank == null) { return null; }

			if(!_states.ContainsKey(bank.saveKey)) {
				if(_loadedData.ContainsKey(bank.saveKey)) {
					_states.Add(bank.saveKey, new GameVariableBankState(bank, _loadedData[bank.saveKey]));
					// Removing the blob keeps ToSaveData from writing both the stale blob and the
					// live state under one key.
					_loadedData.Remove(bank.saveKey);
				} else {
					_states.Add(bank.saveKey, new GameVariableBankState(bank));
				}
			}

			return _states[bank.saveKey];
		}

		public void SetState(GameVariableBank bank, string varID, bool val) {
			GameVariableBankState bankState = GetBankState(bank);

			if(bankState != null) {
				bankState.GetVariableStateFromID(varID).SetState(val);
			} else {
				Debug.LogError("Tried to set variable '" + varID + "' using a null GameVariableBank!");
			}
		}

		public void SetNumber(GameVariableBank bank, string varID, int val) {
			GameVariableBankState bankState = GetBankState(bank);

			if(bankState != null) {
				bankState.GetVariableStateFromID(varID).SetNumber(val);
			} else {
				Debug.LogError("Tried to set variable '" + varID + "' using a null GameVariableBank!");
			}
		}

		public bool GetState(GameVariableBank bank, BooleanGameVariable variable) {
			// Matches by the variable asset's name, which GameVariableEntry.name returns when its
			// variable is set; false when no entry has that name.
			GameVariableEntry entry = bank.GetEntryByName(variable.name);
			if(entry != null) {
				return GetState(bank, entry.id);
			}

			return false;
		}

		public bool GetState(GameVariableBank bank, string varID) {
			GameVariableBankState bankState = GetBankState(bank);

			if(bankState != null) {
				return bankState.GetStateByID(varID);
			}

			Debug.LogWarning("GameVariableState for '" + (bank != null ? bank.name + "." : string.Empty) + varID + "' not found!");
			return false;
		}

		public int GetNumber(GameVariableBank bank, string varID) {
			GameVariableBankState bankState = GetBankState(bank);

			if(bankState != null) {
				return bankState.GetNumberByID(varID);
			}

			// Unlike the setters and GetState, a null bank returns 0 without logging.
			return 0;
		}
	}
}
