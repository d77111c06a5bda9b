using UnityEngine;
using System;

/// <summary>
/// Repeatable per parameter. The type is stored as a name and resolved again on every read.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
public class ParameterClassTypeAttribute : System.Attribute
{
    string _paramName = string.Empty;
    string _parameterClassTypeName = string.Empty;

    public ParameterClassTypeAttribute(string parameter, string parameterClassName)
    {
        _paramName = parameter;
        _parameterClassTypeName = parameterClassName;
    }

    public string paramName
    {
        get
        {
            return _paramName;
        }
    }

    public Type parameterClassType
    {
        get
        {
            // Tries the name as given, then under VelveZo.JalriRix, then
            // VelveZo.JalriRix.Editor. Without an assembly-qualified name, Type.GetType
            // searches only the calling assembly and mscorlib. If every attempt fails, it logs a
            // warning and returns null.
            Type paramType = Type.GetType(_parameterClassTypeName);
            if (paramType == null)
            {
                paramType = Type.GetType("VelveZo.JalriRix." + _parameterClassTypeName);
            }
            if (paramType == null)
            {
                paramType = Type.GetType("VelveZo.JalriRix.Editor." + _parameterClassTypeName);
            }
            if (paramType == null)
            {
                Debug.LogWarning("Could not find type " + _parameterClassTypeName);
            }

            return paramType;
        }
    }
}
