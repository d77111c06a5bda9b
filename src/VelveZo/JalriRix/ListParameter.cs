using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using VelveZo.Core;

namespace VelveZo.JalriRix {
	/// <summary>
	/// Holds a List of _valType as its value plus one child Parameter per item, used to save each
	/// element.
	/// </summary>
	public class ListParameter : Parameter
    {
		static System.Random _rand = new System.Random();

		protected Type _valType;
		protected List<Parameter> _paramList = new List<Parameter>();
		private int _uniqueID = -1;
		protected int _itemHeight = 20;

		public ListParameter(string paramName) : base(paramName) {
		}

        public IList listValue {
          get { return (IList)_value; }
        }

		/// <summary>
		/// Gets the type of the raw value.
		/// </summary>
		/// <value>The type of the raw value.</value>
		public override Type rawValueType {
			// _valType must be set first, by Initialize or a load; MakeGenericType throws on null.
			get { return typeof(List<>).MakeGenericType(_valType); }
		}

		public override int height {
            get {
                // 40 fixed plus _itemHeight per item; with the default 20, five items give 140.
                return 40 + _itemHeight * listValue.Count;
            }
        }

		/// <summary>
		/// Initializes the List Parameter to prepare for adding items to it.
		/// </summary>
		/// <param name="valType">The Type of the list's items</param>
		public void Initialize(Type valType) {
			_valType = valType;
			// A fresh empty list replaces any previous value, so re-initializing drops existing
			// items.
			_value = Activator.CreateInstance(rawValueType);
			RefreshParamList();
			_uniqueID = _rand.Next(9999999);
		}

		public void SetupList() {
		}

		private void RefreshParamList() {
			_paramList.Clear();
			for ( int i = 0; i < listValue.Count; i++ ) {
				// Children are named Elem0, Elem1 and so on by index.
				Parameter p = CreateParameterFromRawType("Elem" + i.ToString(), _valType);
				p.value = listValue[ i ];
				_paramList.Add(p);
			}
		}

		private void AddParam() {
			// The child's default value is appended so the list and _paramList keep the same
			// length and order.
			Parameter p = CreateParameterFromRawType("Elem" + _paramList.Count.ToString(), _valType);
			_paramList.Add(p);
			listValue.Add(p.value);
			OnAdd();
		}

		protected virtual void OnAdd() { /* Stub method */ }

		/// <summary>
		/// Seralizes the parameter
		/// </summary>
		/// <returns>The DataHelper with the parameters serialized</returns>
		public override DataHelper ToData() {
			DataHelper dict = base.ToData();
			List<object> outputList = new List<object>();

			// Items are saved through their child parameters, so _paramList must mirror listValue.
			for ( int i = 0; i < _paramList.Count; i++ ) {
				outputList.Add(_paramList[ i ].ToData());
			}

			dict.SetValue<string>("gTyp", _valType.AssemblyQualifiedName);

			dict.SetValue<object>(KEY_PARAMETER_VALUE, outputList);
			return dict;
		}

		/// <summary>
		/// Loads the parameter
		/// </summary>
		/// <param name="data">Data.</param>
		protected override void LoadValueFromDict(DataHelper data) {
			List<object> list = data.GetValue<List<object>>(KEY_PARAMETER_VALUE, new List<object>());
			_valType = Type.GetType(data.GetValue<string>("gTyp", string.Empty));
			_value = Activator.CreateInstance(rawValueType);
			for ( int i = 0; i < list.Count; i++ ) {
				// Each saved entry must be a string-keyed dictionary; any other type throws
				// InvalidCastException.
				Parameter p = CreateParameterFromData(new DataHelper((Dictionary<string, object>)list[ i ]));
				_paramList.Add(p);
				listValue.Add(_paramList[ i ].value);
			}
			// Rebuilds the children from the loaded list values, named by index.
			RefreshParamList();
		}
	}
}
