/*
 * Tags a class or method, once, with a category string that readers get from the public field.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
public class CommandCategoryAttribute : Attribute
{
    public readonly string category;

    public CommandCategoryAttribute(string cat)
    {
        category = cat;
    }
}
