/*
 * Base overlay that shows and hides by toggling its GameObject; subclasses replace this with
 * animated versions. CloseMenu is the shared exit path: it hides, then runs the caller's callback,
 * then OnMenuHideSelf.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIOverlayMenu : MonoBehaviour {
	/// <summary>
	/// Starts as an empty delegate, so it can be invoked with no subscribers.
	/// </summary>
	public Action OnMenuHideSelf = delegate {};

	public virtual void ShowMenu(Action onShowCompleteCallback = null) {
		gameObject.SetActive(true);
		if (onShowCompleteCallback != null) {
			onShowCompleteCallback();
		}
	}

	public virtual void HideMenu(Action onHideCompleteCallback = null) {
		gameObject.SetActive(false);
		if (onHideCompleteCallback != null) {
			onHideCompleteCallback();
		}
	}

	public virtual void BackButtonPressed() {
		CloseMenu();
	}

	/// <summary>
	/// The close callback runs before OnMenuHideSelf, and both wait until HideMenu reports
	/// completion.
	/// </summary>
	protected void CloseMenu(Action onCloseCompleteCallback = null) {
		HideMenu(delegate {
			if (onCloseCompleteCallback != null) {
				onCloseCompleteCallback();
			}

			if (OnMenuHideSelf != null) {
				OnMenuHideSelf();
			}
		});
	}
}
