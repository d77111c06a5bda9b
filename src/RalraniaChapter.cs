using UnityEngine;
using System.Collections.Generic;
using VelveZo.AssetBundleManagement;
using VelveZo.Progression;
using VelveZo.Core.GameInstancing;

[System.Serializable]
public class RalraniaChapter
{
    [SerializeField]
    private string _title;
    [SerializeField]
    private string _description;

    /// <summary>
    /// The progress node to check against when querying if a chapter is unlocked
    /// </summary>
    [Tooltip("Node to check against when testing if this chapter is unlocked.")]
    [SerializeField]
    private ProgressNode _chapterNode;

    /// <summary>
    /// All the achievements for the chapter.
    /// </summary>
    [SerializeField]
    private List<RalraniaAchievement> _achievements;

    /// <summary>
    /// The game scene this chapter represents.
    /// </summary>
    [Space]
    [SerializeField]
    private AssetBundleScene _chapterScene;

    /// <summary>
    /// Thumbnail image for this scene.
    /// </summary>
    [Space]
    [SerializeField]
    private AssetBundleObject _thumbnail;

    /// <summary>
    /// Header image for this scene.
    /// </summary>
    [Space]
    [SerializeField]
    private AssetBundleObject _header;

    /// <summary>
    /// Overrides the price of this chapter with an individual price.
    /// </summary>
    [Space]
    [SerializeField]
    private bool _overridePrice;

    /// <summary>
    /// The chapter's individual price.
    /// </summary>
    [SerializeField]
    private RalraniaChapterPrice _price;

    /// <summary>
    /// The chapter title is entered in the inspector for each chapter.
    /// </summary>
    public string Title
    {
        get { return _title; }
    }

    public string FullTitle
    {
        // Example: chapter number 5 titled "Arrival" gives "Chapter 5: Arrival".
        get { return string.Format("{0}: {1}", FullChapterReference, Title); }
    }

    public string ChapterReference
    {
        get { return string.Format("Chapter {0}", ChapterNumber); }
    }

    public string FullChapterReference
    {
        get { return ChapterReference; }
    }

    public string Description
    {
        get { return _description; }
    }

    public ProgressNode chapterNode
    {
        get { return _chapterNode; }
    }

    public RalraniaEpisode ParentEpisode { get; set; }

    /// <summary>
    /// The number counts across episodes. For example, baseChapterNumber 3 and index 1 give 5. With
    /// no parent episode, it is index + 1.
    /// </summary>
    public int ChapterNumber
    {
        get
        {
            if (ParentEpisode != null)
            {
                return ParentEpisode.baseChapterNumber + index + 1;
            }
            else return index + 1;
        }
    }

    public List<RalraniaAchievement> Achievements
    {
        get { return _achievements; }
    }

    public AssetBundleScene chapterScene
    {
        get { return _chapterScene; }
    }

    public RalraniaChapterPrice Price
    {
        get
        {
            // The chapter's own price applies only when the override is on and a price is set.
            // Otherwise it defers to the episode.
            if (_overridePrice && _price != null)
            {
                return _price;
            }
            else
            {
                // Requires ParentEpisode to be set. The episode, in turn, may defer to its episode
                // list's default price.
                return ParentEpisode.Price;
            }
        }
    }

    public string id
    {
        get
        {
            // The ID is "bundle/asset" from the chapter scene, so it changes if the scene moves to
            // another bundle or asset.
            return string.Format("{0}/{1}", _chapterScene.AssetBundleName, _chapterScene.AssetName);
        }
    }

    /// <summary>
    /// Position within the parent episode, assigned by RalraniaEpisode.OnEnable.
    /// </summary>
    public int index { get; set; }

    /// <summary>
    /// Loads the chapter scene.
    /// </summary>
    public void LoadScene()
    {
        RalraniaGameInstance.current.LoadScene(_chapterScene);
    }

    /// <summary>
    /// Requests the thumbnail asynchronously.
    /// </summary>
    public void RequestThumbnail(System.Action<Sprite> loadedCallback)
    {
        _thumbnail.RequestObject((Object obj) => AssetLoaded(obj, loadedCallback));
    }

    /// <summary>
    /// Requests the header asynchronously.
    /// </summary>
    public void RequestHeader(System.Action<Sprite> loadedCallback)
    {
        _header.RequestObject((Object obj) => AssetLoaded(obj, loadedCallback));
    }

    /// <summary>
    /// Always invokes the callback once, with null when the asset is missing or of another type.
    /// </summary>
    private void AssetLoaded(Object obj, System.Action<Sprite> loadedCallback)
    {
        // if the object isn't valid, return a null sprite
        if (obj == null)
        {
            Debug.LogError("Loaded bundle asset is null");
            loadedCallback.Invoke(null);
        }
        else if (obj is Texture2D)
        {
            var tex2d = obj as Texture2D;
            // A texture becomes a new sprite covering the whole texture, with the pivot at the
            // center. This happens on every request.
            loadedCallback.Invoke(Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), Vector2.one * 0.5f));
        }
        else if (obj is Sprite)
        {
            loadedCallback.Invoke((obj as Sprite));
        }
        else
        {
            Debug.LogError(string.Format("Bundled chapter asset is not a Texture2D or Sprite. {0}", obj.name));
            loadedCallback.Invoke(null);
        }
    }

    /// <summary>
    /// Helper method to check if we should show the achievement mode warning.
    /// </summary>
    public bool ShouldShowAchievementModeWarning()
    {
        var shouldShow = false;
        if(GameManager.main != null)
        {
            var gameController = GameManager.main.gameController as RalraniaGameController;
            // Shows the warning only when the canon progress has passed this chapter's node and
            // the warning is not disabled.
            shouldShow = gameController.CanonProgress.IsProgressNodePassed(chapterNode) && !gameController.DisableAchievementModeWarning;
        }

        return shouldShow;
    }
}
