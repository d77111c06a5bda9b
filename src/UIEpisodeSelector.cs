/*
 * Sets an episode's title and builds one chapter tile per chapter. At the end of the frame it
 * sizes the grid cells so the tiles span the parent's width. The column count is the phone or
 * tablet count, chosen by screen diagonal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIEpisodeSelector : MonoBehaviour
{
    [Header ("Prefab References")]
    public UIChapterSelector ChapterSelectorPrefab;

    [Header ("Internal References")]
    public Text TitleText;
    public RectTransform ChapterParent;
    public GridLayoutGroup LayoutGroup;

    [Header ("Preferences")]
    public int PhoneColumnCount = 3;
    public int TabletColumnCount = 6;

    private List<UIChapterSelector> _chapterSelectors = new List<UIChapterSelector> ();

    public List<UIChapterSelector> chapterSelectors
    {
        get
        {
            // Returns a copy, so callers can't add or remove the internal selectors.
            return new List<UIChapterSelector> (_chapterSelectors);
        }
    }

    /// <summary>
    /// Physical diagonal from pixels and DPI: 1080×1920 at 440 dpi gives 2.45 by 4.36 inches, a
    /// diagonal of about 5.0.
    /// </summary>
    public static float DeviceDiagonalSizeInInches ()
    {
        float screenWidth = Screen.width / Screen.dpi;
        float screenHeight = Screen.height / Screen.dpi;

        float diagonal = Mathf.Sqrt (Mathf.Pow (screenWidth, 2) + Mathf.Pow (screenHeight, 2));

        return diagonal;
    }

    public void Init (RalraniaEpisode episode, RalraniaAchievementManager achievements, Action<RalraniaChapterPlayData> onChapterTappedCallback)
    {
        TitleText.text = episode.Title;
        name = episode.Title;

        for (int j = 0; j < episode.Chapters.Count; j++)
        {
            var chapter = episode.Chapters[j];
            var chapterData = new RalraniaChapterPlayData ();
            chapterData.episodeObject = episode;
            chapterData.episodeIndex = episode.index;
            chapterData.chapterObject = chapter;
            chapterData.chapterIndex = j;
            chapterData.isResuming = false;
            // Achievement state must be loaded before the tile's Init, which reads it to mark each
            // indicator.
            chapterData.LoadAchievementState (achievements);
            var chapterSelector = Instantiate (ChapterSelectorPrefab);
            chapterSelector.Init (chapterData, onChapterTappedCallback);
            chapterSelector.transform.SetParent (ChapterParent, false);
            _chapterSelectors.Add (chapterSelector);
        }

        StartCoroutine (LayoutGridAtEndOfFrame ());
    }

    private IEnumerator LayoutGridAtEndOfFrame ()
    {
        // Waits for the end of the frame so the parent rect has its laid-out width.
        yield return new WaitForEndOfFrame ();

        float totalWidth = LayoutGroup.transform.parent.GetComponent<RectTransform> ().rect.width;

        int columns = PhoneColumnCount;

        // Screens over 6.5 inches use the tablet column count.
        if (DeviceDiagonalSizeInInches () > 6.5f)
        {
            columns = TabletColumnCount;
        }

        LayoutGroup.constraintCount = columns;

        // The width left after padding and gaps is split evenly: 600 wide, 20 padding, spacing 10
        // and 3 columns give (600 − 20 − 20) / 3 ≈ 186.7. The height uses the first tile's ratio,
        // so the episode needs at least one chapter.
        float thumbnailWidth = (totalWidth - (LayoutGroup.padding.horizontal) - (LayoutGroup.spacing.x * (columns - 1))) / columns;
        float thumbnailHeight = thumbnailWidth / _chapterSelectors[0].AspectRatio;

        LayoutGroup.cellSize = new Vector2 (thumbnailWidth, thumbnailHeight);
    }
}
