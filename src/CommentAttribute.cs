/*
 * Attaches a fixed text string to fields as a Unity PropertyAttribute, allowing several per field.
 */
using UnityEngine;

[System.AttributeUsage(System.AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
public class CommentAttribute : PropertyAttribute
{

    public readonly string comment;

    public CommentAttribute(string comment)
    {
        this.comment = comment;
    }
}
