using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Handles showing and animating achievement messages.
/// </summary>
public class RalraniaAchievementMessage : MonoBehaviour
{
    public RectTransform MessageBox;
    public Text MessageText;
    public RalraniaEpisodeList EpisodeList;

    private bool _isShowing = false;

    private void Awake()
    {
    }

    /// <summary>
    /// Shows the message box with the passed message. If the message box is already present
    /// it will slightly resize to indicate a new update.
    /// </summary>
    public void Show(string message)
    {
        // update the message for the new text
        MessageText.text = message;

        // While shown, the new text replaces the old one and a scale punch marks the update. The
        // box is not rebuilt.
        if(_isShowing)
        {
            // existing message box, so tug on it a little bit
            MessageBox.DOPunchScale(Vector3.one * 0.2f, 2f);
        }
        else
        {
            // new message box
            // A shrink still running from Hide is killed so it can't deactivate the new box.
            MessageBox.DOKill();
            MessageBox.gameObject.SetActive(true);
            // Starts from zero scale so the scale-up tween is visible.
            MessageBox.transform.localScale = Vector3.zero;

            MessageBox.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutQuad);
        }

        _isShowing = true;
    }

    /// <summary>
    /// Hides the message box if it's present.
    /// </summary>
    public void Hide()
    {
        if(_isShowing)
        {
            // The box is deactivated only once the shrink finishes, so it stays visible while
            // shrinking.
            MessageBox.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InQuad).OnComplete(()=>{
                MessageBox.gameObject.SetActive(false);
            });
            // Cleared right away, so a Show during the shrink takes the new-box branch.
            _isShowing = false;
        }
    }

    /// <summary>
    /// Sets the message text to the label of the given achievement.
    /// </summary>
    public void SetText(string id)
    {
        // The label comes from the episode list, so EpisodeList must be assigned.
        string label = EpisodeList.GetAchievementLabel(id);
        MessageText.text = label;
    }

    /// <summary>
    /// Used in Animation playing to play the configured achievement unlock sfx.
    /// </summary>
    public void PlayAchievementSFX()
    {
        // Make sure the game is started, if it has play an audio clip
        if(RalraniaGameInstance.current != null)
        {
            RalraniaGameInstance.current.PlaySFX(RalraniaCommonAudio.Instance.AchievementUnlocked, 1);
        }
    }
}
