/*
 * Fills a grid with numbered locked-chapter tiles cloned from a prototype. At the end of the frame
 * it sizes the cells the same way UIEpisodeSelector does, but using its own AspectRatio.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UILockedChapterArea : MonoBehaviour
{
    public GridLayoutGroup GridLayout;
    public RectTransform LockedChapterParent;
    public UILockedChapter LockedChapterPrototype;

    [Header ("Preferences")]
    public int PhoneColumnCount = 3;
    public int TabletColumnCount = 6;

    /// <summary>
    /// The default matches UIChapterSelector.AspectRatio, so locked and unlocked tiles share a
    /// shape.
    /// </summary>
    public float AspectRatio = 0.72265625f;

    public void Init (int lockedChapterCount, int startingChapterNumber)
    {
        // Numbers run on from the start: 3 tiles starting at 5 are labeled 5, 6 and 7.
        for (int i = 0; i < lockedChapterCount; i++)
        {
            var lockedChapter = Instantiate (LockedChapterPrototype);
            lockedChapter.transform.SetParent (LockedChapterParent, false);
            lockedChapter.Init(startingChapterNumber + i);
        }

        // Hidden after cloning, so the clones stay active.
        LockedChapterPrototype.gameObject.SetActive (false);

        StartCoroutine (LayoutGridAtEndOfFrame ());
    }

    private IEnumerator LayoutGridAtEndOfFrame ()
    {
        yield return new WaitForEndOfFrame ();

        float totalWidth = GridLayout.transform.parent.GetComponent<RectTransform> ().rect.width;

        int columns = PhoneColumnCount;

        if (UIEpisodeSelector.DeviceDiagonalSizeInInches () > 6.5f)
        {
            columns = TabletColumnCount;
        }

        GridLayout.constraintCount = columns;

        // Same split as UIEpisodeSelector, but the height uses this component's AspectRatio, so
        // the layout still works with zero locked chapters.
        float thumbnailWidth = (totalWidth - (GridLayout.padding.horizontal) - (GridLayout.spacing.x * (columns - 1))) / columns;
        float thumbnailHeight = thumbnailWidth / AspectRatio;

        GridLayout.cellSize = new Vector2 (thumbnailWidth, thumbnailHeight);
    }
}
