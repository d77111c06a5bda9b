/*
 * Confirmation dialog shown before a play action, built on UIOverlayMenu's close flow. Init stores
 * a play callback and an optional cancel callback. Yes clears the cancel callback and closes with
 * the play callback, while No, the close button and the scrim all close without it. Since
 * OnMenuHideSelf fires after every hide tween, the cancel callback runs on any exit except Yes. A
 * toggle mirrors the game controller's setting for skipping this warning.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System;
using System.Collections.Generic; //needed for List<type>
using System.Text; //needed for StringBuilder
using VelveZo.Core.GameInstancing;

public class UIAchievementModeOverlay : UIOverlayMenu {
	[Header("Internal References")]
	public Image Scrim;
 	public Button ScrimButton;
 	public RectTransform Window;

	[Space]
	public Button CloseButton;

	[Space]
	public Button YesButton;
	public Button NoButton;
	public Toggle DisableConfirmationToggle;

	[Space]
	public Text TitleText;
	public Text MessageText;

	private Color _scrimHiddenColor;
	private Color _scrimColor;

	private System.Action _playCallback;
	private System.Action _cancelCallback;

	void Awake() {
		// The authored scrim colour is kept for showing, with a fully transparent copy for hiding.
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

		// Only bound when a game manager exists; the cast assumes its controller is a
		// RalraniaGameController.
		if (GameManager.main != null) {
			var ralrania = (GameManager.main.gameController as RalraniaGameController);
			DisableConfirmationToggle.isOn = ralrania.DisableAchievementModeWarning;
			DisableConfirmationToggle.onValueChanged.AddListener(delegate(bool value) {
				ralrania.DisableAchievementModeWarning = value;
			});
		}

		// Runs on every close; Yes clears the cancel callback first.
		OnMenuHideSelf += delegate {
			if (_cancelCallback != null) {
				_cancelCallback();
			}
		};
	}

	/// <summary>
	/// Yes and No listeners are attached only here, so Init must run before those buttons can act.
	/// </summary>
	public void Init(System.Action onPlaySelectedCallback, System.Action onCancelSelectedCallback = null) {
		_playCallback = onPlaySelectedCallback;
		_cancelCallback = onCancelSelectedCallback;

		YesButton.onClick.AddListener(delegate {
			_cancelCallback = null;
			// CloseMenu runs the play callback after the hide tween, then OnMenuHideSelf, which
			// now finds no cancel callback.
			CloseMenu(_playCallback);
		});
		NoButton.onClick.AddListener(delegate {
			CloseMenu();
		});
	}

	/// <summary>
	/// Buttons are not disabled here; they are switched on only when the 0.2 second grow tween
	/// completes.
	/// </summary>
	public override void ShowMenu(Action onShowCompleteCallback = null) {
		// Tween the scrim and window in
		Sequence seq = DOTween.Sequence();
		seq.Insert(0f, Scrim.DOColor(this._scrimColor, 0.2f));
		seq.Insert(0f, Window.DOScale(Vector3.one, 0.2f)
					   .SetEase(Ease.OutBack));

		seq.OnComplete(delegate {
			if (onShowCompleteCallback != null) {
				onShowCompleteCallback();
			}

			YesButton.interactable = true;
			NoButton.interactable = true;
			CloseButton.interactable = true;
			ScrimButton.interactable = true;
		});
	}

	/// <summary>
	/// Input is disabled first so a second close cannot start while the shrink tween runs.
	/// </summary>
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

		seq.OnComplete(delegate {
			if (onHideCompleteCallback != null) {
				onHideCompleteCallback();
			}
		});
	}
}
