/*
 * Names one parameter per instance; a class or method may carry several, and each is read back
 * through paramName.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
public class HideParamPortAttribute : Attribute
{
    string _paramName = string.Empty;

    public HideParamPortAttribute (string param)
    {
        _paramName = param;
    }

    public string paramName
    {
        get
        {
            return _paramName;
        }
    }  
}
