/*
 * Holds a list parameter name plus a starting y and a spacing; the constructor overwrites the
 * field defaults of 32 and 18.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
public class VariableChoiceNodeAttribute : System.Attribute
{
    public float yBase = 32.0f;
    public float yInterval = 18.0f;
    public string listParameterName = string.Empty;

    public VariableChoiceNodeAttribute (string paramName, float yStart, float interval)
    {
        listParameterName = paramName;
        yBase = yStart;
        yInterval = interval;
    }
}
