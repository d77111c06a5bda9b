/*
 * Maps a parameter name to a display name; because AllowMultiple is true, a class or method can
 * carry one instance per parameter, and each exposes both strings read-only.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
public class ParamDisplayNameAttribute : Attribute
{
    string _paramName = string.Empty;
    string _niceName = string.Empty;

    public ParamDisplayNameAttribute(string param, string nice)
    {
        _paramName = param;
        _niceName = nice;
    }

    public string paramName
    {
        get
        {
            return _paramName;
        }
    }

    public string niceName
    {
        get
        {
            return _niceName;
        }
    }
}
