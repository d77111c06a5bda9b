/*
 * Runs an in-game pause overlay. The pause button or the back-button toggle pauses the game
 * instance, sets Time.timeScale to 0 and animates a window in that lists the current chapter's
 * achievements and whether each is unlocked. The scrim, the close button or the toggle animate it
 * out again and resume time. All tweens use SetUpdate(true), so they keep running on unscaled time
 * while the game is frozen. _isTransitioning and the interactable flags block input while an
 * animation plays. Quitting fades to black before handing off to the game controller, and debug
 * commands can end the chapter or unlock achievements on a timed schedule.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using VelveZo.Core.GameInstancing;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RalraniaPauseMenu : MonoBehaviour
{
	private void Awake()
	{
		this.PauseButton.onClick.AddListener(new UnityAction(this.ShowPauseMenu));
		this.ScrimButton.onClick.AddListener(new UnityAction(this.HidePauseMenu));
		this.CloseButton.onClick.AddListener(new UnityAction(this.HidePauseMenu));
		// The scrim's authored color becomes the shown color, and a copy with alpha 0 becomes the
		// hidden color; the show and hide sequences tween between these two.
		this._scrimColor = this.Scrim.color;
		this._scrimHiddenColor = this._scrimColor;
		this._scrimHiddenColor.a = 0f;
		this.Scrim.color = this._scrimHiddenColor;
		// The window starts at zero scale so that the show sequence can grow it to full size.
		this.Window.transform.localScale = Vector3.zero;
		this.FadeToBlackImage.color = new Color(0f, 0f, 0f, 0f);
		this.FadeToBlackImage.gameObject.SetActive(false);
		this.PauseMenuObject.SetActive(false);
		// The cast yields null if the controller is not a RalraniaGameController; the audio setup
		// below still dereferences it.
		this._gameController = (GameManager.main.gameController as RalraniaGameController);
		if (this._gameController != null)
		{
			this._gameInstance = this._gameController.mainRalraniaInstance;
		}
		this.EffectsToggle.isOn = this._gameController.audioManager.EffectsEnabled;
		this.EffectsToggle.onValueChanged.AddListener(delegate(bool x)
		{
			this._gameController.audioManager.EffectsEnabled = x;
		});
		this.MusicToggle.isOn = this._gameController.audioManager.MusicEnabled;
		this.MusicToggle.onValueChanged.AddListener(delegate(bool x)
		{
			this._gameController.audioManager.MusicEnabled = x;
		});
		// Earlier back-button actions are cleared, and TogglePauseMenu is registered so the device
		// back button opens or closes this menu.
		BackButtonManager.Instance.ClearAllActions();
		BackButtonManager.Instance.PushAction(this, new Action(this.TogglePauseMenu));
		// The overlay stack is added at runtime and later hosts the quit confirmation.
		this._overlayStack = base.gameObject.AddComponent<UIOverlayMenuStack>();
	}

	/// <summary>
	/// Unpauses the game and restores the time scale, so destroying the menu while it is open does
	/// not leave the game frozen; also removes the back-button action registered in Awake.
	/// </summary>
	private void OnDestroy()
	{
		if (this._gameInstance != null)
		{
			this._gameInstance.Paused = false;
		}
		Time.timeScale = 1f;
		BackButtonManager.Instance.RemoveAction(this);
	}

	private void ShowPauseMenu()
	{
		this._isVisible = true;
		this._gameInstance.Paused = true;
		// Input stays disabled until the show sequence's OnComplete callback.
		this._isTransitioning = true;
		this.CloseButton.interactable = false;
		this.ScrimButton.interactable = false;
		this.PauseButton.interactable = false;
		this.PauseMenuObject.SetActive(true);
		foreach (Selectable selectable in this.ButtonParent.GetComponentsInChildren<Selectable>())
		{
			selectable.interactable = false;
		}
		// A time scale of 0 stops scaled-time updates, which is why every tween below opts into
		// unscaled time.
		Time.timeScale = 0f;
		this.AchievementCanvasGroup.alpha = 0f;
		this.ChapterCanvasGroup.alpha = 0f;
		this.ChapterTitleText.text = RalraniaGameInstance.current.currentChapter.Title;
		this.ChapterReferenceText.text = RalraniaGameInstance.current.currentChapter.FullChapterReference;
		this.AchievementCanvasGroup.DOFade(1f, 0.5f).SetEase(Ease.InOutQuad).SetUpdate(true);
		this.ChapterCanvasGroup.DOFade(1f, 0.5f).SetEase(Ease.InOutQuad).SetUpdate(true);
		// Items from the previous opening are destroyed and rebuilt, so the list picks up
		// achievements unlocked since the menu was last shown.
		foreach (UIAchievementItem achievementItem in this._achievementItems)
		{
			UnityEngine.Object.Destroy(achievementItem.gameObject);
		}
		this._achievementItems.Clear();
		for (int i = 0; i < RalraniaGameInstance.current.currentChapter.Achievements.Count; i++)
		{
			RalraniaAchievement ralraniaAchievement = RalraniaGameInstance.current.currentChapter.Achievements[i];
			UIAchievementItem achievementItem = UnityEngine.Object.Instantiate<UIAchievementItem>(this.AchievementPrototype);
			achievementItem.Init(ralraniaAchievement.Description, RalraniaGameInstance.current.achievementsManager.IsAchievementUnlocked(ralraniaAchievement.Id));
			achievementItem.transform.SetParent(this.AchievementParent, false);
			achievementItem.gameObject.SetActive(true);
			this._achievementItems.Add(achievementItem);
		}
		this.AchievementPrototype.gameObject.SetActive(false);
		// Timeline: the scrim fade and the window scale-up both run from 0 to 0.2 s, and the pause
		// button shrinks from 0.2 to 0.4 s. OnComplete fires at 0.4 s and re-enables the controls;
		// the 0.5 s canvas fades above run outside this sequence.
		DOTween.Sequence().SetUpdate(true).Insert(0f, this.Scrim.DOColor(this._scrimColor, 0.2f)).Insert(0f, this.Window.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack)).Insert(0.2f, this.PauseButton.transform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InQuad)).OnComplete(delegate
		{
			foreach (Selectable selectable in this.ButtonParent.GetComponentsInChildren<Selectable>())
			{
				selectable.interactable = true;
			}
			this._isTransitioning = false;
			this.CloseButton.interactable = true;
			this.ScrimButton.interactable = true;
		});
	}

	private void HidePauseMenu()
	{
		this._isVisible = false;
		this._isTransitioning = true;
		this.CloseButton.interactable = false;
		this.ScrimButton.interactable = false;
		foreach (Selectable selectable in this.ButtonParent.GetComponentsInChildren<Selectable>())
		{
			selectable.interactable = false;
		}
		// Append places the pause-button scale at the sequence's end at that point (0.2 s), so it
		// runs from 0.2 to 0.4 s, while the later Inserts start at 0 s. The game unpauses only in
		// OnComplete at 0.4 s, so it stays frozen throughout the hide animation.
		DOTween.Sequence().SetUpdate(true).Insert(0f, this.Scrim.DOColor(this._scrimHiddenColor, 0.2f)).Insert(0f, this.Window.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack)).Append(this.PauseButton.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutQuad)).Insert(0f, this.ChapterCanvasGroup.DOFade(0f, 0.2f).SetEase(Ease.InOutQuad)).Insert(0f, this.AchievementCanvasGroup.DOFade(0f, 0.2f).SetEase(Ease.InOutQuad)).OnComplete(delegate
		{
			this.PauseMenuObject.SetActive(false);
			this.PauseButton.interactable = true;
			this._gameInstance.Paused = false;
			Time.timeScale = 1f;
			this._isTransitioning = false;
		});
	}

	public void ShowQuitConfirmation()
	{
		UIConfirmationOverlay confirmationOverlay = UnityEngine.Object.Instantiate<UIConfirmationOverlay>(this.ConfirmationPrefab);
		// Confirming calls QuitToMenu, and the cancel callback does nothing.
		confirmationOverlay.Init("Quit Game", "Are you sure? You will lose all progress in this chapter.", "Quit", "Cancel", new Action(this.QuitToMenu), delegate
		{
		});
		this._overlayStack.PushOverlayMenu(confirmationOverlay, null);
	}

	public void QuitToMenu()
	{
		// Only Button components under ButtonParent are disabled here; the toggles keep their
		// state.
		foreach (Selectable selectable in this.ButtonParent.GetComponentsInChildren<Button>())
		{
			selectable.interactable = false;
		}
		this._isTransitioning = true;
		// Alpha is reset to 0 before the image is enabled, so the fade always starts from
		// transparent.
		this.FadeToBlackImage.color = new Color(0f, 0f, 0f, 0f);
		this.FadeToBlackImage.gameObject.SetActive(true);
		this.FadeToBlackImage.DOColor(new Color(0f, 0f, 0f, 1f), 0.5f).SetUpdate(true).OnComplete(delegate
		{
			this._isTransitioning = false;
			// Pause and time scale are restored before control passes to the controller's
			// QuitChapter.
			this._gameInstance.Paused = false;
			Time.timeScale = 1f;
			(GameManager.main.gameController as RalraniaGameController).QuitChapter();
		});
	}

	public void DebugMenuCommand(string command)
	{
		// Both sides are compared in upper case, so "end_chapter" also matches.
		if (command.ToUpper().Equals("END_CHAPTER"))
		{
			this.FadeToBlackImage.DOColor(new Color(0f, 0f, 0f, 1f), 0.5f).SetUpdate(true).OnComplete(delegate
			{
				this._gameInstance.Paused = false;
				Time.timeScale = 1f;
				(GameManager.main.gameController as RalraniaGameController).EndChapter();
			});
			return;
		}
		if (command.ToUpper().Equals("ALL_ACHIEVEMENTS"))
		{
			this.HidePauseMenu();
			// Each achievement is scheduled at 1 + 1.2 × i seconds: index 0 at 1 s, index 1 at 2.2
			// s, index 2 at 3.4 s. The true argument makes each delay ignore the time scale.
			int i = 0;
			while (i < RalraniaGameInstance.current.currentChapter.Achievements.Count)
			{
				// The Id is copied into a per-iteration local, so each closure captures its own
				// value rather than the shared counter.
				string achievementName = RalraniaGameInstance.current.currentChapter.Achievements[i].Id;
				DOVirtual.DelayedCall(1f + 1.2f * i, delegate()
				{
					StaticScriptCommands.UnlockRalraniaAchievement(achievementName);
				}, true);
				i++;
			}
		}
	}

	public void TogglePauseMenu()
	{
		// Calls made during an animation are dropped, so repeated back presses cannot start
		// overlapping sequences.
		if (this._isTransitioning)
		{
			return;
		}
		if (this._isVisible)
		{
			this.HidePauseMenu();
		}
		else
		{
			this.ShowPauseMenu();
		}
	}

	[Header("Internal References")]
	public Button PauseButton;

	[Space]
	public Button ScrimButton;

	public Button CloseButton;

	public Button QuitButton;

	[Space]
	public Transform ButtonParent;

	[Space]
	public Transform AchievementParent;

	public UIAchievementItem AchievementPrototype;

	public CanvasGroup AchievementCanvasGroup;

	/// <summary>
	/// Instances spawned from AchievementPrototype for the current opening; they are destroyed the
	/// next time the menu is shown.
	/// </summary>
	private List<UIAchievementItem> _achievementItems = new List<UIAchievementItem>();

	[Space]
	public UIConfirmationOverlay ConfirmationPrefab;

	[Space]
	public Toggle EffectsToggle;

	public Toggle MusicToggle;

	[Space]
	public Image Scrim;

	public RectTransform Window;

	public GameObject PauseMenuObject;

	[Space]
	public Text ChapterReferenceText;

	public Text ChapterTitleText;

	public CanvasGroup ChapterCanvasGroup;

	[Space]
	public Image FadeToBlackImage;

	private Color _scrimColor;

	private Color _scrimHiddenColor;

	private UIOverlayMenuStack _overlayStack;

	private RalraniaGameController _gameController;

	private RalraniaGameInstance _gameInstance;

	/// <summary>
	/// Set to true when ShowPauseMenu starts and to false when HidePauseMenu starts; it decides
	/// which way TogglePauseMenu goes.
	/// </summary>
	private bool _isVisible;

	/// <summary>
	/// True while a show, hide or quit animation is running.
	/// </summary>
	private bool _isTransitioning;
}
