/*
 * Base class for database entries. Each entry gets a random nine-digit id, held as a string, when
 * it is constructed.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace VelveZo.Core.Database {
	[Serializable]
	public abstract class DatabaseEntry : ISerializationCallbackReceiver{

		[SerializeField] private string _id;
		
		/// <summary>
		/// Lets data saved under the field name "name" load into _name.
		/// </summary>
		[SerializeField, FormerlySerializedAs("name")] private string _name = string.Empty;
		
		public DatabaseEntry(){
			ReassignID();
		}

		public string id{
			get{ return _id; }
		}

		public virtual string name{
			get{ return _name; }
			set{ _name = value; }
		}

		private static System.Random _idGen;
		static DatabaseEntry(){
			_idGen = new System.Random(DateTime.Now.Millisecond * DateTime.Now.Second * DateTime.Now.Minute);
		}
		public string ReassignID(){
			// Next's upper bound is exclusive, so ids run from 100000000 to 999999998.
			_id = _idGen.Next(100000000, 999999999).ToString();
			return _id;
		}

		public void OnBeforeSerialize(){
			
		}

		public void OnAfterDeserialize(){
			// An entry loaded with an empty or missing id gets a new random one.
			if(_id == null || _id == string.Empty) _id = ReassignID();
		}
	}
}
