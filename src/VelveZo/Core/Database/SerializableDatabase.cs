/*
 * Applies the same entry list and id rules as DatabaseAsset, but as a plain serializable class
 * that can be a field inside another Unity object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VelveZo.Core.Database {

	[System.Serializable]
	public abstract class SerializableDatabase<T> : IDatabase<T> where T : DatabaseEntry{

		[SerializeField] private List<T> _entries = new List<T>();

		public IList listRef{
			get{ return _entries; }
		}

		public T GetEntry(string id){
			return _entries.Find(e=>e.id == id);
		}

		public void Add(T entry){
			NTDebug.Assert(_entries.Count <= 10000, "Entry list is too large! SingletonDatabase should have less than 10,000 items.");

			int cycles = 0;
			while(IDExists(entry.id)){
				// Here the check runs before each reassignment and trips once 100 retries have
				// been made.
				NTDebug.Assert(cycles < 100, "ID Assignment took too long!");
				entry.ReassignID();
				cycles++;
			}

			_entries.Add(entry);
		}

		public void RemoveAt(int i){
			_entries.RemoveAt(i);
		}

		public void Remove(T entry){
			// Removes the first equal entry. Null or absent entries are ignored.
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
