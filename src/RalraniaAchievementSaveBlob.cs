using System;
using System.Collections.Generic;
using VelveZo.Save;
using VelveZo.Core;

/// <summary>
/// Contains all the achievement information to save off to disk.
/// </summary>
[Serializable]
public class RalraniaAchievementSaveBlob : SaveBlob
{
    /// <summary>
    /// The IDs of the unlocked achievements.
    /// </summary>
    public List<string> unlockedAchievementIDs = new List<string>();

    /// <summary>
    /// Both constructors use the blob name "Achievements", and they must stay equal.
    /// </summary>
    public RalraniaAchievementSaveBlob()
        : base("Achievements")
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RalraniaAchievementSaveBlob"/> class.
    /// </summary>
    /// <param name="data">The DataHelper blob to read from.</param>
    public RalraniaAchievementSaveBlob(DataHelper data)
        : base("Achievements", data)
    {
        this.unlockedAchievementIDs = data.GetList<string>("unlockedAchievementIDs");
    }
}
