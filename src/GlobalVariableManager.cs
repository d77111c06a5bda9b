/*
 * Keeps a named list of typed Parameter variables on a singleton asset. Unity serializes only
 * _serializedDefaults, so the callbacks write each variable as a JSON string before serialization
 * and rebuild the list after it. In play mode main hands out a clone, so Set calls and
 * SaveStateToJSON / LoadStateFromJSON act on the copy, while ResetState reloads the asset's
 * defaults.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using VelveZo.Core;
using VelveZo.JalriRix;
using UnityEngine;


public class GlobalVariableManager : SingletonAsset, ISerializationCallbackReceiver {
    static GlobalVariableManager _main = null;
    static GlobalVariableManager _runtimeMain = null;

    /// <summary>
    /// In play mode the asset is cloned once with Instantiate, and that clone is returned from then
    /// on, keeping runtime changes off the asset.
    /// </summary>
    public static GlobalVariableManager main {
        get {
            if (Application.isPlaying) {
                getMain(ref _main);
                if (_runtimeMain == null) {
                    _runtimeMain = Instantiate(_main);
                }
                return _runtimeMain;
            }
            
            return getMain(ref _main);
        }
    }

    public static bool isInit { get { return _main != null; } }

    const bool RETAIN_DISCONTINUED_VALUES = true;

    [SerializeField, HideInInspector] List<string> _serializedDefaults = new List<string>();


    /// <summary>
    /// Live variables. The add paths here refuse a name already present, and lookups return the
    /// first match.
    /// </summary>
    List<Parameter> _variables = new List<Parameter>();

    public List<string> GetVariableNameList() {
        List<string> nameList = new List<string>();
        foreach (var variable in _variables) {
            nameList.Add(variable.name);
        }
        return nameList;
    }

    /// <summary>
    /// Keeps variables whose declared raw type can accept a value of the given type, so asking for
    /// int lists int variables; backwards only reverses the order.
    /// </summary>
    public List<string> GetVariableNameList(Type type, bool backwards = false) {
        List<string> nameList = new List<string>();
        foreach (var variable in _variables) {
            if (variable.rawValueType.IsAssignableFrom(type)) {
                nameList.Add(variable.name);
            }
        }
        if (backwards) {
            nameList.Reverse();
        }
        return nameList;
    }

    public Parameter this[string name] {
        get {
            return GetVariable(name);
        }
    }

    public Parameter GetVariable(string name) {
        foreach (var variable in _variables) {
            if (variable.name == name) {
                return variable;
            }
        }
        return null;
    }

    /// <summary>
    /// Succeeds when the stored value's runtime type accepts T. For example, an int variable read
    /// with Get&lt;int&gt; returns its value, while Get&lt;float&gt; on it logs an error naming
    /// both types and returns def. A missing name also logs and returns def.
    /// </summary>
    public T Get<T>(string name, T def) {
        var variable = GetVariable(name);
        if (variable != null && variable.value.GetType().IsAssignableFrom(typeof(T))) {
            return (T)variable.value;
        }
        Debug.LogError(string.Concat(new object[]
        {
            "Error getting value of variable '",
            name,
            "'. ",
            typeof(T),
            " ",
            variable!=null?variable.value.GetType().ToString():string.Empty
        }));
        return def;
    }

    public int GetInt(string name) { return Get<int>(name, 0); }
    public float GetFloat(string name) { return Get<float>(name, 0); }
    public bool GetFlag(string name) { return Get<bool>(name, false); }
    public string GetString(string name) { return Get<string>(name, string.Empty); }


    /// <summary>
    /// An unknown name first creates a variable of type T. An existing variable is written only
    /// when T is its declared raw type or a base of it; for example, SetFloat on an int variable
    /// logs an error and leaves the value unchanged.
    /// </summary>
    public void Set<T>(string name, T value) {
        var variable = GetVariable(name);
        if (variable == null) {
            AddVariable(name, typeof(T));
            variable = GetVariable(name);
        }
        else {
            if (!typeof(T).IsAssignableFrom(variable.rawValueType)) {
                Debug.LogError("Trying to set a parameter '" + name + "' of type '" + variable.rawValueType + "' to a value of type '" + typeof(T) + "'.");
                return;
            }
        }
        variable.value = value;
    }

    public void SetInt(string name, int value) { Set<int>(name, value); }
    public void SetFloat(string name, float value) { Set<float>(name, value); }
    public void SetFlag(string name, bool value) { Set<bool>(name, value); }
    public void SetString(string name, string value) { Set<string>(name, value); }

    public void OnBeforeSerialize() {
        SaveToDefaults();
    }

    void SaveToDefaults() {
        List<string> serialized = new List<string>();

        foreach (var variable in _variables) {
            serialized.Add(variable.ToData().ToJSON());
        }

        _serializedDefaults.Clear();

        _serializedDefaults = serialized;
    }

    public void OnAfterDeserialize() {
        LoadDefaults();
    }

    /// <summary>
    /// Rebuilds _variables from the serialized snapshot. Each displayName is reset to the name, and
    /// a repeated name keeps only its first entry.
    /// </summary>
    public void LoadDefaults() {
        _variables.Clear();

        foreach (var serial in _serializedDefaults) {
            var variable = Parameter.CreateParameterFromData(new DataHelper(serial));
            variable.displayName = variable.name;

            if (this[variable.name] == null) {
                _variables.Add(variable);
            }
        }
    }

    /// <summary>
    /// Produces a JSON array whose items are each variable's own JSON text as strings, the format
    /// LoadStateFromJSON reads back.
    /// </summary>
    public string SaveStateToJSON() {
        List<string> serialized = new List<string>();

        foreach (var variable in _variables) {
            serialized.Add(variable.ToData().ToJSON());
        }

        return Json.Serialize(serialized);
    }

    /// <summary>
    /// Merges rather than replaces: a saved name that exists is loaded in place, an unknown name is
    /// added, and variables absent from the save keep their values. A null deserialization result
    /// is ignored.
    /// </summary>
    public void LoadStateFromJSON(string json) {
        var savedVariables = (List<object>)Json.Deserialize(json);
        if (savedVariables != null) {
            foreach (var serial in savedVariables) {
                var dataHelper = new DataHelper((string)serial);
                var variable = GetVariable(Parameter.GetNameFromData(dataHelper));

                if (variable != null) {
                    variable.LoadFromData(dataHelper);
                    variable.displayName = variable.name;
                }
                else {
                    var newVariable = Parameter.CreateParameterFromData(new DataHelper((string)serial));
                    _variables.Add(newVariable);
                }
            }
        }
    }

    /// <summary>
    /// Reads the defaults of _main, not this instance, so on the play-mode clone it restores the
    /// asset's stored values and drops runtime changes and additions.
    /// </summary>
    public void ResetState() {
        _variables.Clear();

        foreach (var serial in _main._serializedDefaults) {
            var variable = Parameter.CreateParameterFromData(new DataHelper(serial));
            variable.displayName = variable.name;

            if (this[variable.name] == null) {
                _variables.Add(variable);
            }
        }
    }

    public void AddVariable(string name, Type type) {
        if (!string.IsNullOrEmpty(name) && this[name] == null) {
            var newVar = Parameter.CreateParameterFromRawType(name, type);
            newVar.displayName = name;
            _variables.Add(newVar);
        }
    }

    public void RemoveVariable(string name) {
        if (this[name] != null) {
            _variables.Remove(this[name]);
        }
    }

    /// <summary>
    /// Renames only when the old name exists and the new one is non-empty and unused, which keeps
    /// names distinct.
    /// </summary>
    public void RenameVariable(string oldName, string newName) {
        if (!string.IsNullOrEmpty(newName) && this[oldName] != null && this[newName] == null) {
            this[oldName].SetName(newName);
        }
    }
}
