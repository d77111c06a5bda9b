/*
 * Writes dialogue lines into a fixed list of journal slots in turn, each with text, an optional
 * sprite and extra images, and holds the dialogue until the continue button is pressed. PlayLine
 * stores the completion callback and fills the next slot; when the text finishes, EnableContinue
 * shows the button, and Continue hides it and runs the stored callback. Once every slot has been
 * used, the index wraps to 0 and fade-in animations on sprites and extra images stop. OnSwitchedTo
 * resets the continue state and hands the shot to a JournalCamera in the scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class RalraniaJournalShot : RalraniaShot{
	[Serializable]
	public class JournalEntrySlot{
		public RalraniaSpeechBubble textObject;
		public Image imageObject;
		public List<Image> otherImages = new List<Image>();
		
		public bool waitForNext = true;
	}
	
	[SerializeField]
	private List<JournalEntrySlot> _journalSlots = new List<JournalEntrySlot>(0);

	public float duration	=3f;
	public bool waitForTap;

    public Button continueButton;
    public Image continueImage;
    /// <summary>
    /// Sprite used for a slot when no image has been set with SetNextImageToUse.
    /// </summary>
    public Sprite defualtSprite;

	void Awake(){
		continueButton.gameObject.SetActive(false);
        if (continueImage){
            continueImage.transform.localScale = Vector3.zero;
        }
	}

    public override void OnSwitchedTo()
    {
        var journalCamera = FindObjectOfType<JournalCamera>();
		_onContinue = null;
		continueButton.gameObject.SetActive(false);
        if(continueImage)
            continueImage.transform.localScale = Vector3.zero;
		
		_filledAll = false;

        // The camera is found by type on each switch; without one, only a warning is logged.
        if (journalCamera != null)
        {
            journalCamera.Advance(this);
        }
        else
        {
            Debug.LogWarning("RalraniaJournalShot should only be used when a JournalCamera is present!");
        }
    }

	/// <summary>
	/// Empties every slot's sprite, text and extra images and restarts filling at the first slot;
	/// _filledAll is left as it is and is reset only in OnSwitchedTo.
	/// </summary>
	public override void Clear()
	{
		_filledAmount = 0;

        for (int i = 0; i < _journalSlots.Count; i++)
        {
            var slot = _journalSlots[i];
            SetSprite(slot, null);
            SetText(slot, string.Empty, () =>
            {

            });
            foreach (var img in slot.otherImages)
            {
                img.enabled = false;
            }
        }
	}

    public void SetNextImageToUse(Sprite sprite)
    {
        // The sprite stays in use for every following line until it is replaced.
        _nextSprite = sprite;
    }

    private int _filledAmount = 0;
    private bool _filledAll = false;
    private Sprite _nextSprite = null;
	private Action _onContinue;
	
	public override void PlayLine (DialogueLine line, Action onComplete)
	{
        if (_journalSlots.Count == 0)
        {
            Debug.LogError("No journal slots!");
        }

        // Example with three slots: the fourth line finds _filledAmount at 3, sets _filledAll, and
        // writes into slot 0 again.
        if (_filledAmount >= _journalSlots.Count)
        {
            _filledAll = true;
            _filledAmount = 0;
        }
        var slot = _journalSlots[_filledAmount];
		SetSprite(slot, _nextSprite == null ? defualtSprite : _nextSprite);
		
		foreach (var img in slot.otherImages){
			if (img == null){
				continue;
			}
			img.enabled = true;
			// Fade-ins run only on the first pass through the slots.
			if (img.GetComponent<WriteSpriteController>() != null && !_filledAll){
				img.GetComponent<WriteSpriteController>().RunFadeInAnimation();
			}
		}
		
        _filledAmount++;

        _onContinue = onComplete;
		// In the editor or a debug build, holding the right mouse button makes the line continue
		// as soon as its text finishes, skipping the button.
		if ((Application.isEditor || Debug.isDebugBuild) && Input.GetMouseButton(1)){
			SetText(slot, line.text, Continue);
		}else{
        SetText(slot, line.text, EnableContinue);
		}

    }
	
	private IEnumerator WaitAndInvoke(float time, Action onComplete){
		yield return new WaitForSeconds(time);
		onComplete();
	}
	
	private void EnableContinue(){
		// The button appears 0.05 s after the text ends, while the image scales up over 0.3 s.
		DOVirtual.DelayedCall(0.05f, ()=>{
			continueButton.gameObject.SetActive(true);
		});
        if (continueImage){
            continueImage.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
        }
    }

    public void Continue(){
		continueButton.gameObject.SetActive(false);
        if (continueImage){
            continueImage.transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack);
        }
        RalraniaGameInstance.current.PlaySFX(RalraniaCommonAudio.Instance.SpeechBubbleTap, 0.1f);
        _onContinue();
    }
	
	/// <summary>
	/// Empty text disables the bubble component; a slot with no text object runs the callback at
	/// once, so the dialogue keeps moving.
	/// </summary>
	private void SetText(JournalEntrySlot slot, string text, Action onTextDone){
		if (slot.textObject != null){
			slot.textObject.enabled = !string.IsNullOrEmpty(text);
			slot.textObject.ShowText(text, onTextDone, 0.5f);

			if (!string.IsNullOrEmpty(text) && (slot.textObject.GetComponent<WriteSpriteController>() != null)){
				slot.textObject.GetComponent<WriteSpriteController>().RunFadeInAnimation();
			}
		}else{
			Debug.LogError("Slot not found!");
			onTextDone ();
		}
	}
	
	/// <summary>
	/// A null sprite hides the image; the fade-in runs only while slots are being filled for the
	/// first time.
	/// </summary>
	private void SetSprite(JournalEntrySlot slot, Sprite sprite){
		if (slot.imageObject != null){
			slot.imageObject.enabled = sprite != null;
			if (sprite != null){
                slot.imageObject.sprite = sprite;
				if (slot.imageObject.GetComponent<WriteSpriteController>() != null && !_filledAll){
					slot.imageObject.GetComponent<WriteSpriteController>().RunFadeInAnimation();
				}
			}
		}
	}

    /// <summary>
    /// All slot texts are blanked before the base class shows the choice bubbles.
    /// </summary>
    public override void InitiateChoice(DialogueChoiceInstance choice)
    {
        for (int i = 0; i < _journalSlots.Count; i++)
        {
            var slot = _journalSlots[i];
            SetText(slot, string.Empty, () =>
            {

            });
        }
        base.InitiateChoice(choice);
    }
}
