/*
 * Carries one chapter's selection details and an array of unlocked flags, filled by
 * LoadAchievementState in the order of the chapter's achievement list.
 */
using UnityEngine;

public struct RalraniaChapterPlayData
{
    public RalraniaEpisode episodeObject;
    public RalraniaChapter chapterObject;

    public int episodeIndex;
    public int chapterIndex;

    public bool isResuming;

    public bool isLocked;

    public RalraniaChapterPrice price;

    public bool[] unlockedAchievements;

    /// <summary>
    /// Because this is a struct, it must be called on the stored variable rather than a copy, or
    /// the filled array is lost.
    /// </summary>
    public void LoadAchievementState(RalraniaAchievementManager achMgr)
    {
        unlockedAchievements = new bool[chapterObject.Achievements.Count];
        for (int i=0; i < unlockedAchievements.Length; ++i)
        {
            unlockedAchievements[i] = achMgr.IsAchievementUnlocked(chapterObject.Achievements[i].Id);
        }
    }

    /// <summary>
    /// Returns false for negative or out-of-range indices and before LoadAchievementState has run,
    /// rather than throwing.
    /// </summary>
    public bool IsAchievementUnlocked(int index)
    {
        return unlockedAchievements != null && unlockedAchievements.Length > index && index >= 0 && unlockedAchievements[index];
    }
}
