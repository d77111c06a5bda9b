using System;
using System.Collections.Generic;

/// <summary>
/// The canon save: the playthrough state plus where the player is and the settings the game keeps.
/// Indices are 0-based; -1 in both in-progress fields means no chapter is in progress.
/// </summary>
[Serializable]
public class RalraniaMainSaveData : RalraniaSaveData
{
    [Serializable]
    public class AudioSettings
    {
        public bool effectsEnabled = true;
        public bool musicEnabled = true;
    }

    [Serializable]
    public class UnlockedChapterSettings
    {
        public List<string> unlockedChapterHashes = new List<string>();
    }

    public int currentEpisodeIndex = 0;
    public int currentChapterIndex = 0;
    public int episodeInProgress = -1;
    public int chapterInProgress = -1;

    public AudioSettings audioSettings = new AudioSettings();
    public UnlockedChapterSettings unlockedChapterSettings = new UnlockedChapterSettings();

    public bool disableAchievementModeWarning = false;
    public bool hasLoadedAppForFirstTime = false;
    public bool hasUserRatedApp = false;
    public bool hasUserEnabledNotifications = false;
    public List<int> chaptersWherePromptWasSeen = new List<int>();
}
