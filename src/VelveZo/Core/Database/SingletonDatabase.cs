/*
 * Keeps a serialized list of entries on a shared asset and answers lookups by id, by name or by
 * position, each by a linear scan of that list. Add is the only path that enforces unique ids: it
 * has the entry reassign its id until the id is non-empty and unused, then appends it. Removal
 * goes by index, by instance or by id, and removal by id looks the entry up first.
 */
using System;
using UnityEngine;

namespace VelveZo.Core.Database
{
    /// <summary>
    /// Singleton asset that stores a list of database entries, each with a unique ID.
    /// </summary>
    public abstract class SingletonDatabase<T> : SingletonAsset, IDatabase<T> where T : DatabaseEntry
    {
        [SerializeField]
        protected System.Collections.Generic.List<T> _entries = new System.Collections.Generic.List<T>();
        protected SingletonDatabase() { }
        #region IDatabase Implementation
        public System.Collections.IList listRef { get { return _entries; } }
        /// <summary>
        /// Find returns the first match, or null when no entry has that id; ids are only guaranteed
        /// unique for entries that came in through Add.
        /// </summary>
        public T GetEntry(string id) { return _entries.Find(e => e.id == id); }
        public T GetEntryByName(string name) { return _entries.Find(e => e.name == name); }
        public T GetEntryAt(int index) { return _entries[index]; }
        public bool HasEntryWithID(string id) { return _entries.Exists(e => e.id == id); }
        public bool HasEntryWithName(string name) { return _entries.Exists(e => e.name == name); }
        public System.Collections.Generic.List<string> GetEntryNames()
        {
            System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();

            foreach (DatabaseEntry e in _entries)
                names.Add(e.name);

            return names;
        }
        public System.Collections.Generic.List<string> GetEntryIDs()
        {
            System.Collections.Generic.List<string> ids = new System.Collections.Generic.List<string>();

            foreach (DatabaseEntry e in _entries)
                ids.Add(e.id);

            return ids;
        }
        public void Add(T entry)
        {
            NTDebug.Assert(_entries.Count <= 10000, "Entry list is too large! SingletonDatabase should have less than 10,000 items.");

            int cycles = 0;
            // An entry arriving with an empty or already used id gets new ids from ReassignID
            // until one is free; cycles counts the attempts for the assertion at 1000.
            while (string.IsNullOrEmpty(entry.id) || IDExists(entry.id))
            {
                entry.ReassignID();
                ++cycles;
                NTDebug.Assert(cycles < 1000, "ID Assignment took too long!");
            }

            _entries.Add(entry);
        }
        public void RemoveAt(int i) { _entries.RemoveAt(i); }
        public void Remove(T entry) { if (entry != null && _entries.Contains(entry)) { _entries.Remove(entry); } }
        /// <summary>
        /// An unknown id makes GetEntry return null, which Remove(T) ignores, so nothing is
        /// removed.
        /// </summary>
        public void Remove(string id) { Remove(GetEntry(id)); }
        public bool IDExists(string id) { return _entries.Exists(e => e.id == id); }
        #endregion IDatabase Implementation
    }
}
