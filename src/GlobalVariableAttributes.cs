/*
 * Three memberless field attributes deriving from PropertyAttribute, so a Unity property drawer
 * can pick each up by type.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class GlobalVariableStringAttribute : PropertyAttribute { }

[AttributeUsage(AttributeTargets.Field)]
public class GlobalVariableBoolAttribute : PropertyAttribute { }

[AttributeUsage(AttributeTargets.Field)]
public class GlobalVariableIntegerAttribute : PropertyAttribute { }
