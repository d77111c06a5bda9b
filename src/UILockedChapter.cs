/*
 * Sets its text to "Chapter " followed by the number passed to Init.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UILockedChapter : MonoBehaviour
{
    public Text ChapterText;

    public void Init(int chapterNumber)
    {
        ChapterText.text = string.Format("Chapter {0}", chapterNumber);
    }
}
