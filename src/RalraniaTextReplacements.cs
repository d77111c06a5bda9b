/*
 * Rewrites dialogue text before it is shown, using lists set on an asset. ProcessString turns each
 * newline symbol into a line break, applies each search-and-replace pair in list order, and, while
 * the shared easter-egg value is set, applies one extra pair chosen by that value.
 */
using System;
using System.Collections.Generic;
using VelveZo.Core;
using UnityEngine;

[Serializable]
public class RalraniaTextReplacementEntry
{
    public string Search;
    public string Replace;
}

[CreateAssetMenu(menuName = "Ralrania/Ralrania Text Replacement Config")]
public class RalraniaTextReplacements : ScriptableObject
{
    [Header("These strings will be converted into newline characters")]
    public List<string> NewlineSymbols;
    public List<RalraniaTextReplacementEntry> Replacements;

    [Space]
    [Comment("One of these replacements will be randomly selected when enabled")]
    public List<RalraniaTextReplacementEntry> SecretEasterEggReplacements;

    public string ProcessString(string input)
    {
        string output = input;

        // string.Replace throws on an empty search string, so every newline symbol and Search here
        // must be non-empty.
        foreach (string newlineSymbol in NewlineSymbols)
        {
            output = output.Replace(newlineSymbol, "\n");
        }

        foreach (RalraniaTextReplacementEntry replacement in Replacements)
        {
            output = output.Replace(replacement.Search, replacement.Replace);
        }

        if (_easterEggRandomValue >= 0 && SecretEasterEggReplacements.Count > 0)
        {
            // Scales the stored value to an index: 0.5 with 3 entries gives 1; the clamp covers a
            // value of 1.0, which would give 3.
            int randomIndex = Mathf.Clamp((int)(_easterEggRandomValue * SecretEasterEggReplacements.Count), 0, SecretEasterEggReplacements.Count - 1);

            output = output.Replace(
                SecretEasterEggReplacements[randomIndex].Search,
                SecretEasterEggReplacements[randomIndex].Replace
            );
        }

        return output;
    }

    /// <summary>
    /// Static, so every config asset shares it; -1 means off, and any value from 0 to 1 means on.
    /// </summary>
    private static float _easterEggRandomValue = -1;

    public static bool ToggleEasterEgg()
    {
        if (_easterEggRandomValue > -1f)
            _easterEggRandomValue = -1;
        else
        {
            _easterEggRandomValue = UnityEngine.Random.Range(0, 1f);
        }
        return _easterEggRandomValue > -1f;
    }

    public static bool IsEasterEggEnabled
    {
        get { return _easterEggRandomValue > -1; }
    }
}
