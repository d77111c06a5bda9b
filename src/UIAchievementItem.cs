/*
 * Shows one achievement row and animates its appearance. Init stores the description and
 * completion flag. BuildIn, started by AnimatedBuildIn, shrinks the images, pops in the base image
 * after the delay, reveals the description a few characters per frame, and then pops the
 * completion mark with a sound. The reveal moves a color tag through a StringBuilder copy of the
 * text, so only characters before the tag show normally. AnimateCompletedState can play the
 * completion pop on its own, and the onComplete callbacks let a caller chain rows. Init must run
 * first, because the build-in and the sound read the description and the AudioSource it stores.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIAchievementItem : MonoBehaviour
{
    [Header("Internal References")]
    public Image CompletedImage;
    public Image CompletedBaseImage;

    public Text DescriptionText;

    private string _descriptionText;
    private bool _isComplete;
    private AudioSource _audioSource;

    public void Init (string description, bool isComplete)
    {
        _descriptionText = description;
        DescriptionText.text = description;
        CompletedImage.gameObject.SetActive (isComplete);
        _isComplete = isComplete;
        _audioSource = GetComponent<AudioSource> ();
    }

    public void AnimatedBuildIn (float delay, bool showCompleted, Action onComplete = null)
    {
        StartCoroutine (BuildIn (delay, showCompleted, onComplete));
    }

    public void AnimateCompletedState (float delay, Action onComplete = null)
    {
        // Plays only when Init marked the item complete; otherwise the callback fires at once, so
        // a chained sequence keeps going. The scale tween starts from the current scale, so the
        // pop is only visible after PrepareForAnimatedBuildIn has shrunk the image.
        if (CompletedImage.gameObject.activeSelf)
        {
            Sequence completedSequence = DOTween.Sequence ();

            completedSequence.AppendInterval (delay);

            completedSequence.AppendCallback (PlayAchievementSound);
            completedSequence.Append (CompletedImage.transform.DOScale (Vector3.one, 1.2f).SetEase (Ease.OutElastic));

            completedSequence.OnComplete (() =>
            {
                if (onComplete != null)
                {
                    onComplete ();
                }
            });
        }
        else if (onComplete != null)
        {
            onComplete ();
        }
    }

    public void PrepareForAnimatedBuildIn ()
    {
        CompletedImage.transform.localScale = Vector3.zero;
        CompletedBaseImage.transform.localScale = Vector3.zero;
        // Wraps the whole description in the color tag, so none of it shows until BuildIn starts
        // moving the tag.
        DescriptionText.text = string.Format ("<color=#0000>{0}</color>", _descriptionText);
    }

    private IEnumerator BuildIn (float delay, bool showCompleted, Action onComplete)
    {
        PrepareForAnimatedBuildIn ();

        float textSpeed = 35;
        float textProgress = 0;
        string colorString = "<color=#0000>";
        // The opening tag is kept at index (int)textProgress. Text before it shows, and text after
        // it stays inside the tag.
        var stringBuilder = new System.Text.StringBuilder (_descriptionText, _descriptionText.Length + 20);
        stringBuilder.Insert (0, colorString);
        stringBuilder.Append ("</color>");

        DescriptionText.text = stringBuilder.ToString ();
        yield return new WaitForSeconds (delay);
        CompletedBaseImage.transform.DOScale (Vector3.one, 0.2f).SetEase (Ease.OutQuad);
        yield return new WaitForSeconds (0.2f);

        // Each frame lifts the tag out, advances progress by 35 characters per second, and
        // reinserts it. At 0.02 s per frame, progress goes 0 → 0.7 → 1.4, so the tag stays at 0
        // and then moves to 1. MoveTowards stops at the description length, which ends the loop
        // with the tag just before "</color>".
        while (textProgress < _descriptionText.Length)
        {
            stringBuilder.Remove ((int) textProgress, colorString.Length);
            var oldTextProgress = textProgress;
            textProgress = Mathf.MoveTowards (textProgress, _descriptionText.Length, Time.deltaTime * textSpeed);
            var addedText = stringBuilder.ToString ().Substring ((int) oldTextProgress, (int) (textProgress - oldTextProgress));

            // If the revealed span contains a '<', progress jumps past the next '>' in the
            // description, so the tag is never inserted inside rich-text markup.
            if (addedText.Contains ("<"))
            {
                var startTag = _descriptionText.IndexOf (">", (int) oldTextProgress);

                if (startTag > 0)
                {
                    var endTag = _descriptionText.IndexOf (">", startTag);

                    if (endTag > 0)
                    {
                        textProgress = endTag + 1;
                    }
                }
            }

            stringBuilder.Insert ((int) textProgress, colorString);

            DescriptionText.text = stringBuilder.ToString ();

            yield return null;
        }

        // A complete item revealed with showCompleted false keeps its mark active at scale zero,
        // ready for a later AnimateCompletedState.
        if (_isComplete && showCompleted)
        {
            yield return new WaitForSeconds (0.5f);
            PlayAchievementSound ();
            CompletedImage.transform.DOScale (Vector3.one, 1.2f).SetEase (Ease.OutElastic);
        }

        if (onComplete != null)
        {
            onComplete ();
        }
    }

    /// <summary>
    /// Does nothing when the object has no AudioSource.
    /// </summary>
    private void PlayAchievementSound ()
    {
        if (_audioSource != null)
        {
            _audioSource.PlayOneShot (RalraniaCommonAudio.Instance.AchievementUnlocked);
        }
    }
}
