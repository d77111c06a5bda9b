/*
 * Serializable id and data pairs holding one bank's saved variable values.
 */
using UnityEngine;
using System.Collections.Generic;
using VelveZo.Save;

namespace VelveZo.Variables {
	[System.Serializable]
	public struct GameVariableSavedState {
		public string id;
		public string data;

		public GameVariableSavedState(string _id, string _data) { id = _id; data = _data; }
		public GameVariableSavedState(string _id) { id = _id; data = string.Empty; }
	}

	[System.Serializable]
	public class GameVariableSaveBlob : SaveBlob {
		public List<GameVariableSavedState> variableStates = new List<GameVariableSavedState>();

		public GameVariableSaveBlob(string blobName) : base(blobName) { }

		/// <summary>
		/// Linear search for the first pair with this id; when none exists it returns the id with
		/// empty data, which GameVariable.CreateState treats as unsaved so the default is kept.
		/// </summary>
		public GameVariableSavedState RetrieveState(string id) {
			for(int i = 0; i < variableStates.Count; i++) {
				if(variableStates[i].id == id) { return variableStates[i]; }
			}
			return new GameVariableSavedState(id);
		}

		/// <summary>
		/// Overwrites the first pair with the same id in place and otherwise appends, so ids stay
		/// unique when pairs are added only through here.
		/// </summary>
		public void InjectState(GameVariableSavedState state) {
			for(int i = 0; i < variableStates.Count; i++) {
				if(variableStates[i].id == state.id) {
					variableStates[i] = state;
					return;
				}
			}

			variableStates.Add(state);
		}
	}
}
