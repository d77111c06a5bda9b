using UnityEngine;
using System;

/// <summary>
/// Represents an achievement in the Ralrania game.
/// </summary>
[Serializable]
public class RalraniaAchievement
{
    /// <summary>
    /// The fields are serialized and private, so they are set in the inspector and read-only from
    /// code.
    /// </summary>
    [SerializeField]
    private string _id;
    [SerializeField]
    private string _description;

    /// <summary>
    /// The human readable representation of the achievement.
    /// </summary>
    public string Description
    {
        get { return _description; }
    }

    /// <summary>
    /// The unique machine representation of the achievement.
    /// </summary>
    public string Id
    {
        get { return _id; }
    }
}
