/*
 * A settings overlay scales a window in over a fading scrim and binds the effects and music
 * toggles to the game controller's audio manager when one exists. Its buttons open the support and
 * privacy URLs, show platform-specific terms of use, or load the Credits scene additively. Hiding
 * the menu asks the controller to save settings. The remaining public methods clear save data,
 * strip or add currencies, toggle the debug console, or reload the game, and they look up the
 * objects they need at call time. All controls are disabled during show and hide animations and
 * restored only after the show animation completes.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using Ralrania.PlayFabInterface;
using UnityEngine.SceneManagement;
using VelveZo.Core.GameInstancing;
using VelveZo.Save;
using System;

public class UISettingsOverlay : UIOverlayMenu
{
	/// <summary>
	/// These fields are serialized, so values set in the inspector replace these initializers.
	/// </summary>
	[Header("Links")] public string CustomerServiceLink = "https://support.example/a/story-app/";
	public string PrivacyPolicyLink = "https://www.publisher.example/privacy/mobile-apps/";


	/// <summary>
	/// The shown scrim color, from which Awake derives the transparent hidden color.
	/// </summary>
	public Color ScrimColor;
	[Header("Internal References")]
	public Image Scrim;
	public Button ScrimButton;
	public RectTransform Window;

	[Space]
	public Button CloseButton;

	public Button SupportButton;
	public Button PrivacyPolicyButton;
	public Button TermsOfUseButton;
	public Button CreditsButton;
	public RectTransform ButtonParent;

	[Space]
	public Toggle EffectsToggle;
	public Toggle MusicToggle;

	[Space]
	public TextAsset TermsOfUseApple;
	public TextAsset TermsOfUseAndroid;


	private Color _scrimHiddenColor;


	private RalraniaChapter _chapter;
	/// <summary>
	/// Stays null unless a GameManager exists and its controller is a RalraniaGameController.
	/// HideMenu checks this before saving.
	/// </summary>
	private RalraniaGameController _gameController;

	/* #### MONOBEHAVIOUR METHODS #### */
	private void Awake()
	{
		_scrimHiddenColor = ScrimColor;
		_scrimHiddenColor.a = 0f;

		// The overlay starts transparent with the window at zero scale, so ShowMenu animates up
		// from hidden.
		Scrim.color = _scrimHiddenColor;

		Window.transform.localScale = Vector3.zero;


		CloseButton.onClick.AddListener(() =>
		{
			CloseMenu();
		});

		ScrimButton.onClick.AddListener(() =>
		{
			CloseMenu();
		});

		SupportButton.onClick.AddListener(OpenCustomerService);
		PrivacyPolicyButton.onClick.AddListener(OpenPrivacyPolicy);
		TermsOfUseButton.onClick.AddListener(ShowTermsOfUse);
		CreditsButton.onClick.AddListener(ShowCredits);

		// Without a GameManager the toggles keep their scene values and changing them affects no
		// audio setting; the listeners are added only when a RalraniaGameController exists.
		if (GameManager.main)
		{
			// An `as` cast gives null for a controller of any other type, which leads to the
			// warning branch.
			_gameController = GameManager.main.gameController as RalraniaGameController;

			if (_gameController != null)
			{
				// Each toggle gets its current value before its listener is added, so this initial
				// assignment does not write back to the audio manager.
				EffectsToggle.isOn = _gameController.audioManager.EffectsEnabled;
				EffectsToggle.onValueChanged.AddListener((x) =>
				{
					_gameController.audioManager.EffectsEnabled = x;
				});

				MusicToggle.isOn = _gameController.audioManager.MusicEnabled;
				MusicToggle.onValueChanged.AddListener((x) =>
				{
					_gameController.audioManager.MusicEnabled = x;
				});
			}
			
			else Debug.LogWarning("There is no GameController in scene.");
		}
	}


	/* #### PUBLIC METHODS #### */

	public override void ShowMenu(Action onShowCompleteCallback = null)
	{
		Sequence ShowSequence = DOTween.Sequence();

		CloseButton.interactable = false;
		ScrimButton.interactable = false;

		// GetComponentsInChildren skips inactive children by default, so hidden controls keep
		// their own interactable state.
		foreach (Selectable selectable in ButtonParent.GetComponentsInChildren<Selectable>())
		{
			selectable.interactable = false;
		}

		ShowSequence.Insert(0.0f, Scrim.DOColor(ScrimColor, 0.2f));
		ShowSequence.Insert(0.0f, Window.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack));


		ShowSequence.OnComplete(() =>
		{
			if (onShowCompleteCallback != null)
			{
				onShowCompleteCallback();
			}


			// Controls are re-enabled only after the caller's callback has run.
			CloseButton.interactable = true;
			ScrimButton.interactable = true;

			foreach (Selectable selectable in ButtonParent.GetComponentsInChildren<Selectable>())
			{
				selectable.interactable = true;
			}	
		});
	}

	public override void HideMenu(Action onHideCompleteCallback = null)
	{
		// Settings are saved on every hide. The result is only logged, and the hide animation does
		// not wait for it.
		if(_gameController != null) _gameController.SaveSettings((success) => { Debug.Log("Settings Menu: Save success: " + success); });


		CloseButton.interactable = false;
		ScrimButton.interactable = false;

		foreach (Selectable selectable in ButtonParent.GetComponentsInChildren<Selectable>())
		{
			selectable.interactable = false;
		}


		Sequence HideSequence = DOTween.Sequence();

		
		HideSequence.Insert(0.0f, Scrim.DOColor(_scrimHiddenColor, 0.2f));
		HideSequence.Insert(0.0f, Window.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack));


		HideSequence.OnComplete(() =>
		{
			if (onHideCompleteCallback != null)
			{
				onHideCompleteCallback();
			}
		});
	}

	public void ClearSavedData()
	{
		RalraniaMainMenu menu = FindObjectOfType<RalraniaMainMenu>();

		// The save is cleared and the game restarted only through the confirm action. Cancelling
		// leaves everything unchanged.
		menu.ShowConfirmationOverlay("CLEAR DATA",
										"This will reset all chapters that have been unlocked and all choices made.\n\nAny tickets you have will be retained.",
										"Clear Data",
										"Cancel",
										() =>
										{
											menu.ClearSaveAndRestart();
										});
	}

	public void OpenCustomerService()
	{
		Application.OpenURL(CustomerServiceLink);
	}

	public void OpenPrivacyPolicy()
	{
		Application.OpenURL(PrivacyPolicyLink);
	}

	public void ShowTermsOfUse()
	{
		RalraniaMainMenu menu = FindObjectOfType<RalraniaMainMenu>();
		UITextDisplayOverlay textOverlay = menu.ShowTextOverlay();



		// iPhone and tvOS get the Apple text, and every other platform, the editor included, gets
		// the Android text.
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.tvOS)
		{
			textOverlay.Init(TermsOfUseApple.text);
		}

		else
		{
			textOverlay.Init(TermsOfUseAndroid.text);
		}
	}

	public void ShowCredits()
	{
		ScrimButton.interactable = false;
		
		// Only Buttons are disabled here, so the toggles stay usable while the Credits scene
		// loads.
		foreach (Button button in ButtonParent.GetComponentsInChildren<Button>())
		{
			button.interactable = false;
		}

		// The Credits scene is added on top of the current scene, and the overlay closes from the
		// callback passed along with the load operation.
		VelveZo.Core.AsyncHelper.StartCoroutine(SceneManager.LoadSceneAsync("Credits", LoadSceneMode.Additive), () =>
		{
			CloseMenu();
		});
	}


	public void ClearCurrency()
	{
		if (GameManager.main)
		{
			// A direct cast is used here, unlike the `as` in Awake, so a controller of another
			// type throws instead of being skipped.
			RalraniaGameController gameController = (RalraniaGameController)GameManager.main.gameController;

			gameController.playFabManager.economy.ForcefullyRemoveAdFreeCurrency();
			gameController.playFabManager.economy.ForcefullyRemoveTicketCurrency();
			gameController.playFabManager.economy.ForcefullyRemoveAllSeasonPassCurrencies();

			// After the three currency kinds are removed, the game reloads to rebuild all state.
			RalraniaGameReloader.ReloadGame();
		}
	}

	public void ToggleConsole()
	{
		DebugConsole console = FindObjectOfType<DebugConsole>();

		console.Toggle();
	}

	public void ReloadGame()
	{
		RalraniaGameReloader.ReloadGame();
	}

	public void AddTickets()
	{
		if (GameManager.main)
		{
			RalraniaGameController gameController = (RalraniaGameController)GameManager.main.gameController;

			// Ticket counters refresh only on success, but the menu closes either way.
			gameController.playFabManager.economy.AddTicketCurrency(Ralrania.Purchasing.TicketCurrencyAmount.tickets5, (success) =>
			{
				if (success)
				{
					UITicketCounter[] counters = FindObjectsOfType<UITicketCounter>();

					foreach (UITicketCounter counter in counters)
					{
						counter.UpdateTicketCounter();
					}
				}


				CloseMenu();
			});
		}
	}

	public void AddSeasonPass()
	{
		if (GameManager.main)
		{
			RalraniaGameController gameController = (RalraniaGameController)GameManager.main.gameController;

			// The same pattern applies to the season pass: counters refresh on success, and the
			// menu closes regardless of the result.
			gameController.playFabManager.economy.AddSeasonPassCurrency(Seasons.SeasonOne, (success) =>
				{
					if (success)
					{
						UITicketCounter[] counters = FindObjectsOfType<UITicketCounter>();

						foreach (UITicketCounter counter in counters)
						{
							counter.UpdateTicketCounter();
						}
					}


					CloseMenu();
				});
		}
	}
}
