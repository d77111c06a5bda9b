/*
 * Marker attribute with no data, for classes only, allowed once and inherited.
 */
using System;

[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
public class HideDefaultNextNodeAttribute : Attribute
{
    public HideDefaultNextNodeAttribute() { }
}
