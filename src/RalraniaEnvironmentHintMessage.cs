/*
 * Shows a hint popup by scaling its message box up with DOTween and triggering the arrow
 * animation. It hides the popup by scaling the box down and deactivating the object once the
 * shrink completes. On wake it starts hidden and re-shows any hint saved on the current game
 * instance.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RalraniaEnvironmentHintMessage : MonoBehaviour
{
    public Animator ArrowAnimation;
    public RectTransform MessageBox;
    public Text MessageText;

    private bool _isShowing;

    void Awake()
    {
        gameObject.SetActive(false);
        MessageBox.transform.localScale = Vector3.zero;
        _isShowing = false;

        if (RalraniaGameInstance.currentExists && !string.IsNullOrEmpty(RalraniaGameInstance.current.savedEnvironmentHint))
        {
            Show(RalraniaGameInstance.current.savedEnvironmentHint);
        }
    }

    public void Show(string message)
    {
        MessageText.text = message;
        gameObject.SetActive(true);
        if (_isShowing)
        {
            // When already visible, the box snaps to full size and only the text and arrow
            // refresh, with no new pop-in.
            MessageBox.transform.localScale = Vector3.one;
            ArrowAnimation.SetTrigger("ShowHint");
        }
        else
        {
            // A shrink still running from Hide is killed so it can't deactivate the new hint.
            MessageBox.DOKill();
            MessageBox.transform.localScale = Vector3.zero;
            MessageBox.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutQuad);
            ArrowAnimation.SetTrigger("ShowHint");
        }
        _isShowing = true;
    }

    public void Hide()
    {
        if (_isShowing)
        {
            MessageBox.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InQuad).OnComplete(() =>
            {
                gameObject.SetActive(false);
            });
            // The flag is cleared at once rather than on completion, so a Show arriving during the
            // 0.2 s shrink takes the fresh-open branch.
            _isShowing = false;
        }
    }
}
