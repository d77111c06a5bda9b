/*
 * Builds one chapter tile. Init stores the play data, starts an asynchronous thumbnail request,
 * and adds one mini achievement indicator per chapter achievement. The spinner and default
 * thumbnail show until OnThumbnailLoaded swaps in the real image. The IsLocked setter switches the
 * thumbnail material, title colors, achievement visibility and load button together, and writes
 * the flag back into the play data. Tapping the button hands the stored play data to the callback
 * given to Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIChapterSelector : MonoBehaviour
{
    [Header("Internal References")]
    public Image Thumbnail;
    public Image DefaultThumbnail;
    public Text Title;
    public Button LoadButton;
    public UIMiniAchievementItem MiniAchievementIndicatorObject;
    public RectTransform AchievementsParent;
    public UIColorizer TitleColorizer;

    [Space]
    public UILoadingSpinner LoadingSpinner;

    [Header ("External References")]
    public Material LockedMaterial;

    [Header ("Colors")]
    public UIColorScheme UnlockedTitleColorScheme;
    public UIColorScheme LockedTitleColorScheme;

    private Coroutine _loadingCoroutine;
    private RalraniaChapterPlayData _chapterData;
    private Action<RalraniaChapterPlayData> _onTappedCallback;
    private bool _isLocked;
    private Material _unlockedMaterial;
    private List<UIMiniAchievementItem> _achievements = new List<UIMiniAchievementItem> ();

    /// <summary>
    /// Width-to-height ratio of a tile. UIEpisodeSelector divides the cell width by it, so a
    /// 100-wide cell gets a height of about 138.4.
    /// </summary>
    public float AspectRatio
    {
        get
        {
            return 0.72265625f;
        }
    }

    public RalraniaChapter Chapter
    {
        get
        {
            return _chapterData.chapterObject;
        }
    }

    public bool IsLocked
    {
        get
        {
            return _isLocked;
        }

        set
        {
            _isLocked = value;

            if (_isLocked)
            {
                Thumbnail.material = LockedMaterial;
                TitleColorizer.ColorScheme = LockedTitleColorScheme;
            }
            else
            {
                Thumbnail.material = _unlockedMaterial;
                TitleColorizer.ColorScheme = UnlockedTitleColorScheme;
            }

            AchievementsParent.gameObject.SetActive (!_isLocked);
            LoadButton.interactable = !_isLocked;

            // Written back so the play data carries the same lock state the tile shows.
            _chapterData.isLocked = _isLocked;
        }
    }

    private void Awake ()
    {
        // Captured before IsLocked runs, so unlocking can restore the prefab's own material.
        _unlockedMaterial = Thumbnail.material;
        IsLocked = false;
        LoadingSpinner.Hide ();
        // Overrides the enable done by IsLocked; the button stays off until Init has stored the
        // play data.
        LoadButton.interactable = false;
        Thumbnail.gameObject.SetActive (false);
        DefaultThumbnail.gameObject.SetActive (true);
        LoadButton.onClick.AddListener (OnButtonTapped);
    }

    public void Init (RalraniaChapterPlayData chapterData, Action<RalraniaChapterPlayData> onTappedCallback)
    {
        LoadingSpinner.Show ();
        _chapterData = chapterData;
        name = chapterData.chapterObject.FullTitle;
        Title.text = chapterData.chapterObject.ChapterReference;
        Thumbnail.gameObject.SetActive (false);
        DefaultThumbnail.gameObject.SetActive (true);
        _chapterData.chapterObject.RequestThumbnail (OnThumbnailLoaded);
        _onTappedCallback = onTappedCallback;

        // The loop index i is also the index passed to IsAchievementUnlocked, so the indicator
        // order matches the chapter's achievement list.
        for (int i = 0; i < _chapterData.chapterObject.Achievements.Count; i++)
        {
            var achievement = _chapterData.chapterObject.Achievements[i];
            var achievementItem = Instantiate (MiniAchievementIndicatorObject);
            achievementItem.transform.SetParent (AchievementsParent, false);
            achievementItem.name = string.Format ("Achievement: {0}", achievement.Description);
            achievementItem.IsComplete = _chapterData.IsAchievementUnlocked (i);
            _achievements.Add (achievementItem);
        }

        // The prototype is hidden only after cloning, so the clones, made from an active object,
        // stay visible.
        MiniAchievementIndicatorObject.gameObject.SetActive (false);

        LoadButton.interactable = true;
    }

    private void OnThumbnailLoaded (Sprite sprite)
    {
        // Unity reports a destroyed image as null, so a thumbnail that arrives after the tile is
        // gone is ignored.
        if (Thumbnail != null)
        {
            Thumbnail.sprite = sprite;
            LoadingSpinner.Hide ();
            Thumbnail.gameObject.SetActive (true);
            DefaultThumbnail.gameObject.SetActive (false);
        }
    }

    private void OnButtonTapped ()
    {
        if (_onTappedCallback != null)
        {
            _onTappedCallback (_chapterData);
        }
    }
}
