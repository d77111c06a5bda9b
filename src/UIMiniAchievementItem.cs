/*
 * Shows CompletedImage only while IsComplete is true. Awake clears it on instantiation, before
 * UIChapterSelector sets the real state.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMiniAchievementItem : MonoBehaviour
{
    [Header("Internal References")]
    public Image CompletedImage;
    
    private bool _isComplete;

    public bool IsComplete
    {
        get
        {
            return _isComplete;
        }

        set
        {
            _isComplete = value;
            CompletedImage.gameObject.SetActive (_isComplete);
        }
    }

    private void Awake ()
    {
        IsComplete = false;
    }
}
