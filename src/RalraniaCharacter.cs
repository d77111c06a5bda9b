using UnityEngine;
using System.Collections.Generic;
using VelveZo.Characters;
using VelveZo.Dialogue;

/// <summary>
/// Links a costume ID to the bust animator used for that costume.
/// </summary>
[System.Serializable]
public class BustCostume
{
    public string costumeID = string.Empty;
    public Animator bust;
}

/// <summary>
/// A character representation for Ralrania.
/// </summary>
[CreateAssetMenu(menuName = "Ralrania/Ralrania Character")]
public class RalraniaCharacter : Character
{
    public Animator bust;
    public GameObject foregroundBust;

    public List<BustCostume> costumes = new List<BustCostume>();

    /// <summary>
    /// The first costume whose ID equals the override wins. The default "" matches costumes with an
    /// empty ID.
    /// </summary>
    public Animator GetBust(string costumeOverride = "")
    {
        // use the costume's bust when one matches the override
        var costume = costumes.Find((BustCostume c) => c.costumeID == costumeOverride);
        // A matching costume with no bust falls back to the default bust.
        if(costume != null && costume.bust != null)
        {
            return costume.bust;
        }
        return bust;
    }
}
