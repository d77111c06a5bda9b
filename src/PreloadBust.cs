/*
 * Waits for the game instance to exist, then asks its shot manager to preload each listed
 * character bust in its costume. The yielded frames before and after the wait put each request at
 * least one frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PreloadBust : MonoBehaviour
{
    public List<BustToLoad> bustsToLoad = new List<BustToLoad>();

    // Use this for initialization
    IEnumerator Start()
    {
        yield return null;

        while(!RalraniaGameInstance.currentExists)
        {
            yield return null;
        }

        yield return null;

        foreach(BustToLoad bustToLoad in bustsToLoad)
        {
            RalraniaGameInstance.current.shotManager.PreloadCharacterBust(bustToLoad.character, bustToLoad.costume);
        }
    }

    [Serializable]
    public class BustToLoad
    {
        [CharacterReference]
        public string character;
        public string costume = string.Empty;
    }
}
