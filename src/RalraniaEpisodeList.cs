using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// All episodes of the game, in order, with what the menus show around them. Downloaded in a bundle
/// (MainEpisodeList.EpisodeListBundle).
/// </summary>
[CreateAssetMenu(fileName = "EpisodeList", menuName = "Ralrania/Ralrania Episode List", order = 0)]
public class RalraniaEpisodeList : ScriptableObject, IEnumerable<RalraniaEpisode>
{
    public List<RalraniaEpisode> Episodes = new List<RalraniaEpisode>();

    public List<RalraniaComingSoonBanner> ComingSoonBanners = new List<RalraniaComingSoonBanner>();

    /// <summary>
    /// Chapter cards the main menu shows at least; missing chapters are shown as placeholders.
    /// </summary>
    public int MinEpisodesToShow;

    /// <summary>
    /// Price of every chapter whose episode and chapter do not override it.
    /// </summary>
    public RalraniaChapterPrice DefaultPrice;

    /// <summary>
    /// Chapter numbers after which the summary menu asks for notifications or a rating.
    /// </summary>
    public List<int> PushNotificationPromptChapters = new List<int>();
    public List<int> RateAppPromptChapters = new List<int>();

    public int Count
    {
        get { return Episodes.Count; }
    }

    public RalraniaEpisode this[int index]
    {
        get { return Episodes[index]; }
    }

    /// <summary>
    /// Tells each episode its index, the number of chapters before it and this list.
    /// </summary>
    private void OnEnable()
    {
        int baseChapterNumber = 0;
        for (int i = 0; i < Episodes.Count; i++)
        {
            Episodes[i].index = i;
            Episodes[i].baseChapterNumber = baseChapterNumber;
            Episodes[i].ParentEpisodeList = this;
            baseChapterNumber += Episodes[i].Chapters.Count;
        }
    }

    public int GetTotalAchievementCount()
    {
        int count = 0;
        foreach (var episode in Episodes)
        {
            count += episode.GetTotalAchievementCount();
        }
        return count;
    }

    /// <summary>
    /// The description of the achievement with this id, or the id itself when no chapter has it.
    /// </summary>
    public string GetAchievementLabel(string id)
    {
        foreach (var episode in Episodes)
        {
            foreach (var chapter in episode.Chapters)
            {
                RalraniaAchievement achievement = chapter.Achievements.Find(a => a.Id == id);
                if (achievement != null)
                {
                    return achievement.Description;
                }
            }
        }
        return id;
    }

    public IEnumerator<RalraniaEpisode> GetEnumerator()
    {
        return Episodes.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
