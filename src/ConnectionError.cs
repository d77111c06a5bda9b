/*
 * Shows a connection-error screen by loading the ConnectionError scene additively, at most once
 * until Reset clears the static flag, and ignores the request when running in the editor. Callers
 * may queue messages through Show(string). These sit in a static list that the scene's Update
 * joins into one text box, which stays hidden while the list is empty. While the device reports no
 * internet reachability, the retry button is disabled and relabelled, and it is re-enabled as
 * Continue once reachability returns.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class ConnectionError : MonoBehaviour {
	/// <summary>
	/// Static, so repeated Show calls from anywhere load the scene only once; only Reset sets it
	/// back to false.
	/// </summary>
	private static bool isShowingError = false;

	public RectTransform Window;
	public Button RetryButton;

	[Space]
	public RectTransform ErrorMessageBox;
	public Text ErrorMessageText;

	[Space]
	public UIColorScheme ErrorMessageVisibleColorScheme;

	private bool _retryButtonEnabled;
	private Text _retryButtonText;

	public static void Show() {
		if (Application.isEditor) {
			Debug.LogWarning("Connection Error has occured, but this is ignored in editor.");
			return;
		}

		if (!isShowingError) {
			SceneManager.LoadSceneAsync("ConnectionError", LoadSceneMode.Additive);
			isShowingError = true;
		};
	}

	/// <summary>
	/// Static, so messages queued before the scene finishes loading still appear on its first
	/// Update.
	/// </summary>
	static List<string> errorMessages = new List<string>();
	/// <summary>
	/// The message is queued even when the screen is already showing, or when Show returned early
	/// in the editor.
	/// </summary>
	public static void Show(string errorMessage) {
		Show();
		errorMessages.Add(errorMessage);
	}

	void Awake() {
		// Restores normal time so the scaled-time tweens below actually play even if gameplay had
		// paused time.
		Time.timeScale = 1;

		_retryButtonText = RetryButton.gameObject.GetComponentInChildren<Text>();
		RetryButton.onClick.AddListener(ReloadGame);

		ErrorMessageBox.gameObject.SetActive(false);

		// Starting true lets the first unreachable frame run the disable branch exactly once.
		_retryButtonEnabled = true;

		// Add tap to see error message
		var errorMessageButton = ErrorMessageBox.gameObject.AddComponent<Button>();
		// One-shot handler: the first tap makes the message readable and plays the punch, then
		// destroys its own button so later taps do nothing.
		errorMessageButton.onClick.AddListener(delegate {
			ErrorMessageText.fontSize = 13;

			var uicolorizer = ErrorMessageText.GetComponent<UIColorizer>();
			if (uicolorizer) {
				if (ErrorMessageVisibleColorScheme != null) {
					uicolorizer.ColorScheme = ErrorMessageVisibleColorScheme;
				}
				else {
					Destroy(uicolorizer);
					ErrorMessageText.color = Color.white;
				}
			}
			else {
				// Set color to white if no color scheme available
				ErrorMessageText.color = Color.white;
			}

			ErrorMessageBox.DOPunchRotation(new Vector3(0, 0, Random.Range(-1f, 1f)), 1.5f, 5, 1)
				.SetDelay(0.1f);
			ErrorMessageBox.DOPunchScale(Vector3.one * 0.05f, 2, 5, 1)
				.SetDelay(0.1f);

			Destroy(errorMessageButton);
		});
	}

	void Start() {
		Window.DOPunchRotation(new Vector3(0, 0, Random.Range(-1f, 1f)), 1.5f, 5, 1)
			.SetDelay(0.1f);
		Window.DOPunchScale(Vector3.one * 0.05f, 2, 5, 1)
			.SetDelay(0.1f);
	}

	void Update() {
		// Keep track of network reachability
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			// The flag makes each reachability transition update the button once rather than every
			// frame.
			if (_retryButtonEnabled) {
				_retryButtonText.text = "Waiting For Connection...";
				RetryButton.interactable = false;
				_retryButtonEnabled = false;
			}
		}
		else {
			if (!_retryButtonEnabled) {
				// Network connection restored, enable the retry button
				_retryButtonText.text = "Continue";
				RetryButton.interactable = true;
				_retryButtonEnabled = true;

				// Stop the spin animation.
				DOTween.Kill(RetryButton, false);

				RetryButton.transform.DOPunchScale(Vector3.one * 0.05f, 2, 5, 1);
			}
		}

		// Error messages
		if (errorMessages.Count > 0) {
			// Each message gets a trailing newline and Trim drops the last one, so messages a and
			// b become a, a newline, then b.
			var allErrorText = string.Empty;
			foreach (var msg in errorMessages) {
				allErrorText = allErrorText + msg + "\n";
			}
			ErrorMessageText.text = allErrorText.Trim();
			ErrorMessageBox.gameObject.SetActive(true);
		}
		else {
			ErrorMessageBox.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Resets game. Same as RalraniaGameController.ReloadGame except it's more snappy.
	/// </summary>
	public static void ReloadGame() {
		// Reset runs first so the reloaded game can raise the error screen again.
		Reset();

		// Reload game
		RalraniaGameReloader.ReloadGame();
	}

	/// <summary>
	/// Clears the error state
	/// </summary>
	public static void Reset() {
		isShowingError = false;
		errorMessages.Clear();
	}
}
