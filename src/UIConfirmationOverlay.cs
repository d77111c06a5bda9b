/*
 * Generic yes/no dialog with a title and a message, built on UIOverlayMenu's close flow. Init sets
 * the texts and stores both callbacks. Yes clears the no callback and closes with the yes
 * callback, while every other exit lets OnMenuHideSelf run the no callback after hiding. All
 * tweens use unscaled time, so the dialog animates and its callbacks fire even while
 * Time.timeScale is zero.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System;
using System.Collections.Generic; //needed for List<type>
using System.Text; //needed for StringBuilder

public class UIConfirmationOverlay : UIOverlayMenu {
	[Header("Internal References")]
	public Image Scrim;
 	public Button ScrimButton;
 	public RectTransform Window;

	[Space]
	public Button CloseButton;

	[Space]
	public Button YesButton;
	public Button NoButton;

	[Space]
	public Text TitleText;
	public Text MessageText;

	private Color _scrimHiddenColor;
	private Color _scrimColor;

	private System.Action _yesCallback;
	private System.Action _noCallback;

	void Awake() {
		_scrimColor = Scrim.color;
		_scrimHiddenColor = _scrimColor;
		_scrimHiddenColor.a = 0;

		// Hide the window scale
		Window.transform.localScale = Vector3.zero;

		// Setup the close button
		CloseButton.onClick.AddListener(delegate {
			CloseMenu();
		});

		ScrimButton.onClick.AddListener(delegate {
			CloseMenu();
		});

		// Runs on every close; Yes clears the no callback first.
		OnMenuHideSelf += delegate {
			if (_noCallback != null) {
				_noCallback();
			}
		};
	}

	public void Init(string title, string message, System.Action onYesSelectedCallback, System.Action onNoSelectedCallback = null) {
		Init(title, message, "Yes", "No", onYesSelectedCallback, onNoSelectedCallback);
	}

	public void Init(string title, string message, string yesButtonText, string noButtonText, System.Action onYesSelectedCallback, System.Action onNoSelectedCallback = null) {
		// The title is shown upper-cased.
		TitleText.text = title.ToUpper();
		MessageText.text = message;
		_yesCallback = onYesSelectedCallback;
		_noCallback = onNoSelectedCallback;

		// Clearing _noCallback before closing keeps OnMenuHideSelf from also running it after a
		// Yes.
		YesButton.onClick.AddListener(delegate {
			_noCallback = null;
			CloseMenu(_yesCallback);
		});
		NoButton.onClick.AddListener(delegate {
			CloseMenu();
		});
	}

	public override void ShowMenu(Action onShowCompleteCallback = null) {
		Sequence seq = DOTween.Sequence();

		// Input stays off until the grow tween finishes, so a half-scaled window cannot be
		// clicked.
		YesButton.interactable = false;
		NoButton.interactable = false;
		CloseButton.interactable = false;
		ScrimButton.interactable = false;

		// Tween the scrim and window in
		seq.SetUpdate(true);

		// The show tween takes 0.1 seconds, while the hide tween takes 0.2.
		seq.Insert(0f, Scrim.DOColor(this._scrimColor, 0.1f));
		seq.Insert(0f, Window.DOScale(Vector3.one, 0.1f)
					   .SetEase(Ease.OutQuad));

		seq.OnComplete(delegate {
			if (onShowCompleteCallback != null) {
				onShowCompleteCallback();
			}

			YesButton.interactable = true;
			NoButton.interactable = true;
			CloseButton.interactable = true;
			ScrimButton.interactable = true;

			// The punch tweens start only once the window is at full scale, and they also run on
			// unscaled time.
			Window.DOPunchRotation(new Vector3(0, 0, UnityEngine.Random.Range(-1f, 1f)), 1.5f, 5)
				.SetUpdate(true);
			Window.DOPunchScale(Vector3.one * 0.05f, 2, 5, 1)
				.SetUpdate(true);
		});
	}

	public override void HideMenu(Action onHideCompleteCallback = null) {
		YesButton.interactable = false;
		NoButton.interactable = false;
		CloseButton.interactable = false;
		ScrimButton.interactable = false;

		// Tween the scrim and window out
		Sequence seq = DOTween.Sequence();
		seq.Insert(0f, Scrim.DOColor(this._scrimHiddenColor, 0.2f));
		seq.Insert(0f, Window.DOScale(Vector3.zero, 0.2f)
					   .SetEase(Ease.InBack));

		// Unscaled time lets the hide, and so the callbacks chained to it, complete even with
		// timeScale at zero.
		seq.SetUpdate(true);

		seq.OnComplete(delegate {
			if (onHideCompleteCallback != null) {
				onHideCompleteCallback();
			}
		});
	}
}
