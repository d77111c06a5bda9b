/*
 * Carries a node width for a class or method; the constructor argument always replaces the 200
 * field default.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
public class NodeWidthAttribute : Attribute
{
    int _width = 200;

    public NodeWidthAttribute (int w)
    {
        _width = w;
    }

    public int width
    {
        get
        {
            return _width;
        }
    }
}
