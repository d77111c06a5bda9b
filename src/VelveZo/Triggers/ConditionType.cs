/*
 * Kinds of condition a trigger can test, including And and Or over child conditions.
 */
namespace VelveZo.Triggers
{
    public enum ConditionType { None, If, IfNot, IfEqual, IfNotEqual, IfLess, IfGreater, IfStringEqual, AndChildren, OrChildren }
}
