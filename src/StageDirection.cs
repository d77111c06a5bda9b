/*
 * Abstract ScriptableObject base whose subclasses implement Execute.
 */
using UnityEngine;

public abstract class StageDirection : ScriptableObject
{
    public abstract void Execute();
}
