/*
 * Evaluates conditions against named global variables. TriggerCondition compares one bool, int or
 * string variable, read through GlobalVariableManager.main, with a fixed value.
 * NestedTriggerCondition instead combines its children with AND or OR, and for other types falls
 * back to the plain check.
 */
using UnityEngine;
using VelveZo.JalriRix;
using System.Collections.Generic;

namespace VelveZo.Triggers
{
	[System.Serializable]
	public class NestedTriggerCondition : TriggerCondition
	{
		public List<TriggerCondition> children = new List<TriggerCondition>();

		public override bool isTrue
		{
			get
			{
				// AndChildren is true for an empty child list and OrChildren is false. Both stop
				// at the first child that settles the answer.
				bool ret = false;

				switch (conditionType)
				{
				case ConditionType.AndChildren:
					ret = true;
					foreach (TriggerCondition cond in children)
					{
						if (!cond.isTrue)
						{
							ret = false;
							break;
						}
					}
					break;

				case ConditionType.OrChildren:
					foreach (TriggerCondition cond in children)
					{
						if (cond.isTrue)
						{
							ret = true;
							break;
						}
					}
					break;

				default:
					ret = base.isTrue;
					break;
				}

				return ret;
			}
		}
	}

	[System.Serializable]
	public class TriggerCondition
	{
		public ConditionType conditionType = ConditionType.If;
		[GlobalVariableBool] public string flagName = string.Empty;
		[GlobalVariableInteger] public string intName = string.Empty;
		[GlobalVariableString] public string stringName = string.Empty;
		public int compareValue;
		public string compareString = string.Empty;

		/// <summary>
		/// Caches the last fetched variable, shared by all three getters. It is fetched again
		/// whenever the requested name differs.
		/// </summary>
		private Parameter _param = null;

		public virtual bool isTrue
		{
			get
			{
				bool ret = false;

				switch (conditionType)
				{
				// None always passes. Types this switch does not list, such as AndChildren on a
				// plain condition, fail.
				case ConditionType.None:
					ret = true;
					break;

				// A missing or non-bool flag reads as false, so IfNot then passes.
				case ConditionType.IfNot:
					ret = !GetFlag (flagName);
					break;

				case ConditionType.If:
					ret = GetFlag (flagName);
					break;

				case ConditionType.IfEqual:
					ret = (GetInt (intName) == compareValue);
					break;

				case ConditionType.IfNotEqual:
					ret = !(GetInt (intName) == compareValue);
					break;

				case ConditionType.IfLess:
					ret = GetInt (intName) < compareValue;
					break;

				// Example: a variable value of 5 with compareValue 3 is true for IfGreater and
				// IfNotEqual, and false for IfLess and IfEqual.
				case ConditionType.IfGreater:
					ret = GetInt (intName) > compareValue;
					break;

				case ConditionType.IfStringEqual:
					ret = GetString (stringName) == compareString;
					break;

				default:
					ret = false;
					break;
				}

				return ret;
			}
		}

		private bool GetFlag(string valName)
		{
			if (_param == null || _param.name != valName)
			{
				_param = GlobalVariableManager.main.GetVariable (valName);
				// A variable of the wrong type is dropped from the cache, and the getter returns
				// its default: false, 0 or an empty string.
				if (_param.rawValueType != typeof(bool))
					_param = null;
			}

			if (_param != null)
				return (bool)_param.value;

			return false;
		}

		private int GetInt(string valName)
		{
			if (_param == null || _param.name != valName)
			{
				_param = GlobalVariableManager.main.GetVariable (valName);
				if (_param.rawValueType != typeof(int))
					_param = null;
			}

			if (_param != null)
				return (int)_param.value;

			return 0;
		}

		private string GetString(string valName)
		{
			if (_param == null || _param.name != valName)
			{
				_param = GlobalVariableManager.main.GetVariable (valName);
				if (_param.rawValueType != typeof(string))
					_param = null;
			}

			if (_param != null)
				return (string)_param.value;

			return string.Empty;
		}
	}
}
