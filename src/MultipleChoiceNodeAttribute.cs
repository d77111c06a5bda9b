/*
 * Stores a class's choice names, passed as separate constructor arguments, and exposes the array
 * and its length.
 */
using System;

[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
public class MultipleChoiceNodeAttribute : Attribute
{
    string[] _choices;

    public MultipleChoiceNodeAttribute(params string[] choiceNames)
    {
        _choices = choiceNames;
    }

    public string[] choices
    {
        get
        {
            return _choices;
        }
    }

    public int choiceCount
    {
        get
        {
            // A call with no arguments gives an empty array, so the count is 0.
            return _choices.Length;
        }
    }
}
