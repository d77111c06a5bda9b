/*
 * Concrete StageDirection subclass, so ScriptableObject.CreateInstance can build it.
 */
using UnityEngine;

public class StageDirectionAnimateCharacter : StageDirection
{
    public StageDirectionAnimateCharacter()
    {
        
    }

    public override void Execute()
    {
        
    }
}
