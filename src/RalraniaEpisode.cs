using UnityEngine;
using System.Collections.Generic;
using VelveZo.Progression;
using UnityEngine.Purchasing;

/// <summary>
/// A scriptable object representation of an episode in the game. An episode is a collection of chapters.
/// </summary>
[CreateAssetMenu(fileName = "Episode", menuName = "Ralrania/Ralrania Episode", order = 1)]
public class RalraniaEpisode : ScriptableObject
{
    public string Title;

    /// <summary>
    /// The progress node to check against when querying if an episode is unlocked
    /// </summary>
    [SerializeField]
    private ProgressNode _episodeNode;

    /// <summary>
    /// All the chapters with in the episode
    /// </summary>
    public List<RalraniaChapter> Chapters = new List<RalraniaChapter>();

    /// <summary>
    /// Overrides the price of the current episode entries.
    /// </summary>
    [Space]
    [SerializeField]
    private bool _overridePrice;

    /// <summary>
    /// The individual price of the episode.
    /// </summary>
    [SerializeField]
    private RalraniaChapterPrice _price;

    /// <summary>
    /// Number of chapters before this episode. ChapterNumber adds it to each chapter's index.
    /// </summary>
    public int baseChapterNumber { get; set; }
    public int index { get; set; }

    public ProgressNode episodeNode
    {
        get { return _episodeNode; }
    }

    public RalraniaEpisodeList ParentEpisodeList { get; set; }

    public int EpisodeNumber
    {
        get { return index + 1; }
    }

    public RalraniaChapterPrice Price
    {
        get
        {
            if (_overridePrice && _price != null)
            {
                return _price;
            }
            else
            {
                // Requires ParentEpisodeList to be set when the override is off or no price is
                // assigned.
                return ParentEpisodeList.DefaultPrice;
            }
        }
    }

    /// <summary>
    /// Links each chapter to this episode and sets its index. ChapterNumber and Price depend on
    /// this. Chapters added later lack both until the next OnEnable.
    /// </summary>
    private void OnEnable()
    {
        for (int i = 0; i < Chapters.Count; i++)
        {
            Chapters[i].ParentEpisode = this;
            Chapters[i].index = i;
        }
    }

    /// <summary>
    /// Every chapter must have a non-null Achievements list.
    /// </summary>
    public int GetTotalAchievementCount()
    {
        int count = 0;
        foreach (var chapter in Chapters)
        {
            count += chapter.Achievements.Count;
        }
        return count;
    }

    public int GetCompletedAchievementCount()
    {
        int count = 0;
        return count;
    }
}
