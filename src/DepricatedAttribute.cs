/*
 * Marker attribute with no data, allowed once per class or method and inherited.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
public class DepricatedAttribute : Attribute
{
    public DepricatedAttribute() { }
}
