/*
 * Database asset of variable entries, each pairing a database id with a GameVariable asset. A
 * bank's saveKey doubles as its uniqueName for UniqueNameTracker and as the key under which
 * GameVariableStateManager saves and restores its runtime state.
 */
using UnityEngine;
using System.Collections;
using VelveZo.Core.Database;

namespace VelveZo.Variables {
	[System.Serializable]
	public class GameVariableEntry : DatabaseEntry {
        public GameVariable variable = null;

		/// <summary>
		/// Reads the variable asset's name when one is assigned and the stored entry name
		/// otherwise; the setter writes both so they stay equal.
		/// </summary>
		public override string name {
			get {
				return variable != null ? variable.name : base.name;
			}
			set {
				base.name = value;
				if(variable != null) { variable.name = value; }
			}
		}
	}

	[CreateAssetMenu(menuName = "VelveZo/Variable Bank")]
	public class GameVariableBank : DatabaseAsset<GameVariableEntry>, IUniquelyNamedObject, IEnumerable {
		#region Unique Object Name Tracking
		public void Register() { UniqueNameTracker.RegisterObject<GameVariableBank>("GameVariableBank", this); }
		#endregion

		#region IEnumerable Support
		public IEnumerator GetEnumerator() { return _entries.GetEnumerator(); }
		#endregion

		// INSTANCE
		[SerializeField, HideInInspector] private bool _hideVars = false;

		public int variableCount { get { return _entries.Count; } }

		// Backing variable for saveKey readonly property
		[SerializeField] private string _saveKey = string.Empty;
		public string saveKey { get { return _saveKey; } }
		public string uniqueName { get { return saveKey; } }

		public T GetVariable<T>(string id) where T : GameVariable {
			GameVariableEntry entry = GetEntry(id);
			// Null both when no entry has this id and when the variable is not a T.
			return (entry == null ? null : entry.variable as T);
		}

		public GameVariable GetVariableByIndex(int index) {
			return (GetEntryAt(index).variable);
		}
	}
}
