/*
 * Holds a database of sprite sets, one set per input action with a sprite for each platform style,
 * and finds the set for a given action.
 */
using UnityEngine;
using VelveZo.Core;
using VelveZo.Core.Database;
using InControl;

// This data holder contains each button's Sprites.
[System.Serializable]
public class ControllerSpritesEntry : VelveZo.Core.Database.DatabaseEntry { 
    public Sprite genericSprite;
    public Sprite xboxSprite;
    public Sprite psSprite;
    public Sprite keyboardSprite;

    public InputControlType inputMapping = InputControlType.Action1;
}

public class ControllerButtonSpriteManager : SingletonDatabase<ControllerSpritesEntry> {

    private static ControllerButtonSpriteManager _main = null;
    public static ControllerButtonSpriteManager main
    {
        get
        {
            return getMain<ControllerButtonSpriteManager>(ref _main);
        }
    }

    /// <summary>
    /// Does a linear scan and returns the first entry whose mapping matches, so with duplicates the
    /// earlier entry wins; it returns null when nothing matches.
    /// </summary>
    public static ControllerSpritesEntry GetSpritesForAction(InputControlType action) {
        foreach (ControllerSpritesEntry entry in main._entries) {
            if(entry.inputMapping == action)
                return entry;
        }
        return null;
    }
}
