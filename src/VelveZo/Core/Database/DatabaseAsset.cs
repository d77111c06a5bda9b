/*
 * Keeps entries in a list saved as a Unity asset, with lookups by id, name or index. Add keeps ids
 * unique by reassigning the new entry's id until no stored entry has it, and asserts after 1000
 * retries. Lookups by id or name return the first match, or null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VelveZo.Core.Database {
	public abstract class DatabaseAsset<T> : ScriptableObject, IDatabase<T> where T : DatabaseEntry{

		[SerializeField] protected List<T> _entries = new List<T>();

		public IList listRef{
			get{ return _entries; }
		}

		public T GetEntry(string id){
			return _entries.Find(e=>e.id == id);
		}

		public T GetEntryByName(string name){
			return _entries.Find(e=>e.name == name);
		}

		public T GetEntryAt(int index){
			// An index outside the list throws.
			return _entries[index];
		}

		public List<string> GetEntryNames(){
			List<string> names = new List<string>();
			foreach(DatabaseEntry e in _entries){
				names.Add(e.name);
			}
			return names;
		}

		public List<string> GetEntryIDs(){
			List<string> ids = new List<string>();
			foreach(DatabaseEntry e in _entries){
				ids.Add(e.id);
			}
			return ids;
		}

		public void Add(T entry){
			NTDebug.Assert(_entries.Count <= 10000, "Entry list is too large! SingletonDatabase should have less than 10,000 items.");

			int cycles = 0;
			while(IDExists(entry.id)){
				// Changes the id of the passed entry itself.
				entry.ReassignID();
				cycles++;
				NTDebug.Assert(cycles < 1000, "ID Assignment took too long!");
			}

			_entries.Add(entry);
		}

		public void RemoveAt(int i){
			_entries.RemoveAt(i);
		}

		public void Remove(T entry){
			// Removes the first entry equal to it. Null or absent entries are ignored.
			if(entry != null && _entries.Contains(entry)) _entries.Remove(entry);
		}

		public void Remove(string id){
			Remove(GetEntry(id));
		}

		public bool IDExists(string id){
			return _entries.Exists(e => e.id == id);
		}
	}
}
