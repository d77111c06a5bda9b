/*
 * Wraps a string-keyed dictionary of JSON-like data, serialized with MiniJSON. Typed getters fall
 * back to a default or an empty result when a key is missing or holds the wrong type. Nested
 * objects are dictionaries and arrays are lists. The sub-data and list getters return the stored
 * instance itself, so changes made through them write into the parent. Setters add a key or
 * overwrite it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace VelveZo.Core {
	public class DataHelper {
		
		private Dictionary<string, object> _dict = new Dictionary<string, object>();
		
		public DataHelper(){
			this._dict = new Dictionary<string, object>();
		}

		/// <summary>
		/// The dictionary is kept, not copied, so the caller and this helper share it.
		/// </summary>
		public DataHelper(Dictionary<string, object> data){
			this._dict = data;
			if(this._dict == null){
				Debug.LogError("'data' input was null!");
				this._dict = new Dictionary<string, object>();
			}
		}

		public DataHelper(string json){
			// A non-null result that is not an object fails this cast with an exception instead of
			// logging.
			this._dict = (Dictionary<string, object>)MiniJSON.Json.Deserialize(json);
			if(this._dict == null){
				Debug.LogError("'data' input was null!");
				this._dict = new Dictionary<string, object>();
			}
		}

		public DataHelper(object data){
			// Null is logged and replaced with an empty dictionary, while any other non-dictionary
			// object throws at the cast.
			this._dict = (Dictionary<string, object>)data;
			if(this._dict == null){
				Debug.LogError("'data' input was null!");
				this._dict = new Dictionary<string, object>();
			}
		}

		public Dictionary<string, object> data{
			get{ return _dict; }
		}

		public string ToJSON(){
			return MiniJSON.Json.Serialize(_dict);
		}

		/// <summary>
		/// Accepts int, long, float and double values. Any other type returns def.
		/// </summary>
		public float GetFloat(string key, float def){
			// A stored string "3" is not parsed and returns def.
			if(!_dict.ContainsKey(key) || _dict[key] == null) return def;
			if(_dict[key].GetType() == typeof(int)) return (int)(_dict[key]);
			if(_dict[key].GetType() == typeof(long)) return (long)(_dict[key]);
			if(_dict[key].GetType() == typeof(float)) return (float)(_dict[key]);
			// Narrowing to float keeps only about seven significant digits.
			if(_dict[key].GetType() == typeof(double)) return (float)(double)(_dict[key]);
			return def;
		}

		public T GetValue<T>(string key, T def=default(T)){
			// A stored null is returned as null rather than def, except for a value type T, which
			// gets def. A value of another type gives def.
			if(!_dict.ContainsKey(key) || (_dict[key] == null ? typeof(T).IsValueType : !typeof(T).IsAssignableFrom(_dict[key].GetType()))) return def;
			return (T)_dict[key];
		}

		/// <summary>
		/// Returns def only for a missing key. Any stored value, null included, comes back as it
		/// is.
		/// </summary>
		public object GetValue(string key, object def=null){
			if(!_dict.ContainsKey(key)) return def;
			return _dict[key];
		}

		public bool HasKeyOfType<T>(string key){
			if(!_dict.ContainsKey(key)) return false;
			// A key holding null gives false.
			return _dict[key] != null && typeof(T).IsAssignableFrom(_dict[key].GetType());
		}

		public bool HasKey(string key){
			return _dict.ContainsKey(key);
		}

		public void SetValue<T>(string key, T val){
			if(!_dict.ContainsKey(key)) _dict.Add(key, val);
			else _dict[key] = val;
		}

		public void SetValue(string key, object val){
			if(!_dict.ContainsKey(key)) _dict.Add(key, val);
			else _dict[key] = val;
		}

		/// <summary>
		/// For a missing or non-dictionary value this returns a new, detached helper. Writes to it
		/// are lost unless it is stored with SetSubData.
		/// </summary>
		public DataHelper GetSubDataHelper(string key){
			if(!_dict.ContainsKey(key) || _dict[key] == null || !typeof(Dictionary<string, object>).IsAssignableFrom(_dict[key].GetType())) return new DataHelper();
			return new DataHelper((Dictionary<string, object>)_dict[key]);
		}

		public Dictionary<string, object> GetSubData(string key){
			if(!_dict.ContainsKey(key) || _dict[key] == null || !typeof(Dictionary<string, object>).IsAssignableFrom(_dict[key].GetType())) return new Dictionary<string, object>();
			return (Dictionary<string, object>)_dict[key];
		}

		public bool HasSubData(string key){
			if(!_dict.ContainsKey(key)) return false;
			return _dict[key] != null && typeof(Dictionary<string, object>).IsAssignableFrom(_dict[key].GetType());
		}

		/// <summary>
		/// Stores data's dictionary itself, so later changes made through data show up here.
		/// </summary>
		public void SetSubData(string key, DataHelper data){
			if(!_dict.ContainsKey(key)) _dict.Add(key, data.data);
			else _dict[key] = data.data;
		}

		public void SetSubData(string key, Dictionary<string, object> val){
			if(!_dict.ContainsKey(key)) _dict.Add(key, val);
			else _dict[key] = val;
		}

		public List<object> GetList(string key){
			// Returns the stored list, so adding to it changes the data. A missing or non-list
			// value gives a new, detached list.
			if(!_dict.ContainsKey(key) || _dict[key] == null || !typeof(IList).IsAssignableFrom(_dict[key].GetType())) return new List<object>();
			return (List<object>)_dict[key];
		}

		public List<T> GetList<T>(string key){
			List<object> raw = GetList(key);
			List<T> result = new List<T>();
			bool partial = false;
			foreach(object obj in raw){
				// Items not assignable to T are dropped, and if any were dropped, one warning
				// names the key.
				if(typeof(T).IsAssignableFrom(obj.GetType())) result.Add((T)obj);
				else partial = true;
			}
			if(partial) Debug.LogWarning("GetList<T> returned incomplete. Key: '" + key + "'");
			return result;
		}

		public bool HasList(string key){
			if(!_dict.ContainsKey(key)) return false;
			return _dict[key] != null && typeof(IList).IsAssignableFrom(_dict[key].GetType());
		}

		public void SetList(string key, List<object> val){
			if(!_dict.ContainsKey(key)) _dict.Add(key, val);
			else _dict[key] = val;
		}

		/// <summary>
		/// Copies the items into a new List&lt;object&gt;, the form that GetList reads, so later
		/// changes to val are not seen.
		/// </summary>
		public void SetList<T>(string key, List<T> val){
			List<object> result = new List<object>();
			foreach(T obj in val) result.Add(obj);
			SetList(key, result);
		}

		public void AddToList(string key, object val){
			// A DataHelper is stored as its dictionary, so the data stays made of plain
			// dictionaries and lists.
			if(val != null && val.GetType() == typeof(DataHelper)) val = ((DataHelper)val).data;
			// A missing key gets a new list. A key that already holds a non-list logs an error and
			// nothing is added.
			if(!HasList(key)){
				if(HasKey(key)){
					Debug.LogError("Cannot add to list! Data already has a key for '" + key + "'.");
					return;
				}
				SetList(key, new List<object>());
			}
			// GetList returns the stored list, so the Add below lands in the data.
			List<object> list = GetList(key);
			list.Add(val);
		}
	}
}
