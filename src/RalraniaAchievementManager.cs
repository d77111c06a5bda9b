using System;
using System.Collections.Generic;

/// <summary>
/// Keeps the IDs of unlocked achievements as a list with no duplicates. The list can be turned into
/// a save blob and restored from one.
/// </summary>
public class RalraniaAchievementManager
{
    /// <summary>
    /// The IDs of the unlocked achievements.
    /// </summary>
    private List<string> _unlockedAchievementIDs = new List<string>();

    /// <summary>
    /// Initializes a new instance of the <see cref="RalraniaAchievementManager"/> class.
    /// </summary>
    public RalraniaAchievementManager()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RalraniaAchievementManager"/> class.
    /// </summary>
    /// <param name="data">The data to initialize with.</param>
    public RalraniaAchievementManager(RalraniaAchievementSaveBlob data)
    {
        // This keeps the blob's own list instance, so later unlocks also change that blob's list.
        _unlockedAchievementIDs = data.unlockedAchievementIDs;
    }

    /// <summary>
    /// Generates a save file to save to disk.
    /// </summary>
    public RalraniaAchievementSaveBlob ToSaveData()
    {
        RalraniaAchievementSaveBlob data = new RalraniaAchievementSaveBlob();
        // A copy, so the returned blob stays fixed when achievements change after saving.
        data.unlockedAchievementIDs = new List<string>(_unlockedAchievementIDs);
        return data;
    }

    /// <summary>
    /// Checks if an achievement is unlocked.
    /// </summary>
    /// <param name="achievementID">The achievement ID to query.</param>
    public bool IsAchievementUnlocked(string achievementID)
    {
        return _unlockedAchievementIDs.Contains(achievementID);
    }

    /// <summary>
    /// Sets an achievement as being unlocked.
    /// </summary>
    /// <param name="achievementID">The achievement to unlock.</param>
    public void SetAchievement(string achievementID)
    {
        // The check keeps each ID in the list once, so the count is the number of distinct
        // unlocks.
        if (!IsAchievementUnlocked(achievementID))
        {
            _unlockedAchievementIDs.Add(achievementID);
        }
    }

    /// <summary>
    /// Revokes an already unlocked achievement.
    /// </summary>
    public void RemoveAchievement(string achievementID)
    {
        // Does nothing if the ID is not unlocked.
        _unlockedAchievementIDs.Remove(achievementID);
    }

    /// <summary>
    /// Removes all unlocked achievements.
    /// </summary>
    public void ClearAll()
    {
        _unlockedAchievementIDs.Clear();
    }

    /// <summary>
    /// Returns the amount of unlocked achievements.
    /// </summary>
    public int GetUnlockedAchievementCount()
    {
        return _unlockedAchievementIDs.Count;
    }
}
