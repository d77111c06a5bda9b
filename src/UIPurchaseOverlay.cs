/*
 * A modal overlay covers the time a ticket purchase is pending. ShowMenu fades the scrim in and
 * pops up a spinner, and the result then arrives through PurchaseSuccessful or PurchaseFailed. On
 * success, up to 20 copies of a ticket prototype scatter and fly to a target, every ticket counter
 * is refreshed, and the menu closes once the animation ends. On failure an error window scales in,
 * and its OK button closes the menu. A timer started in Awake sets _canBuy, so the success
 * animation cannot begin until MinBuyTime has passed since Awake.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using Ralrania.Purchasing;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIPurchaseOverlay : UIOverlayMenu
{
	[Header("Internal References")]
	public Image Scrim;
	public Button ScrimButton;
	[Space]
	public RectTransform ErrorWindow;
	public Button ErrorOkButton;
	public Text ErrorTitleText;
	public Text ErrorMessageText;
	[Space]
	public RectTransform SpinnerIcon;
	[Space]
	public ParticleSystem TicketFlyParticles;
	public RectTransform FlyingTicketPrototype;
	public RectTransform TicketFlyOrigin;
	public RectTransform TicketFlyTarget;

	[Space]
	public float MinBuyTime = 1f;


	/// <summary>
	/// The scrim's authored color with alpha set to zero, which HideMenu fades to.
	/// </summary>
	private Color _scrimHiddenColor;
	private Color _scrimColor;

	/// <summary>
	/// Stays false until WaitForBuyTime finishes, and TicketPurchaseSequence polls it every frame.
	/// </summary>
	private bool _canBuy;


	/* #### MONOBEHAVIOUR METHODS #### */

	private void Awake()
	{
		// The inspector color of Scrim is taken as the shown color that ShowMenu fades to.
		_scrimColor = Scrim.color;

		_scrimHiddenColor = _scrimColor;
		_scrimHiddenColor.a = 0f;

		FlyingTicketPrototype.gameObject.SetActive(false);
		SpinnerIcon.localScale = Vector3.zero;

		ErrorWindow.transform.localScale = Vector3.zero;

		ErrorOkButton.onClick.AddListener(() =>
		{
			CloseMenu();
		});


		// The MinBuyTime wait is measured from Awake, not from ShowMenu.
		StartCoroutine(WaitForBuyTime());
	}

	private IEnumerator WaitForBuyTime()
	{
		yield return new WaitForSeconds(MinBuyTime);
		_canBuy = true;

	}


	/* #### PUBLIC METHODS #### */
	public override void BackButtonPressed()
	{
		// ShowMenu and HideMenu turn ScrimButton off, and only the end of PurchaseFailed's
		// animation turns it back on. Back is therefore ignored until the error window has fully
		// appeared.
		if (!ScrimButton.interactable) return;

		base.BackButtonPressed();
	}



	public override void ShowMenu(Action onShowCompleteCallback = null)
	{
		Sequence ShowSequence = DOTween.Sequence();

		ScrimButton.interactable = false;

		// The error window is reset to zero scale, so showing the overlay again does not display a
		// leftover error.
		ErrorWindow.transform.localScale = Vector3.zero;

		ShowSequence.Insert(0.0f, Scrim.DOColor(_scrimColor, 0.2f));
		ShowSequence.Insert(0.0f, SpinnerIcon.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack));


		ShowSequence.OnComplete(() =>
		{
			if (onShowCompleteCallback != null)
			{
				onShowCompleteCallback();
			}
		});
	}


	public override void HideMenu(Action onHideCompleteCallback = null)
	{
		// Both buttons are disabled so that nothing can close the menu again during the 0.2 s
		// fade.
		ScrimButton.interactable = false;
		ErrorOkButton.interactable = false;

		Sequence HideSequence = DOTween.Sequence();

		
		HideSequence.Insert(0.0f, Scrim.DOColor(_scrimHiddenColor, 0.2f));
		HideSequence.Insert(0.0f, ErrorWindow.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack));


		HideSequence.OnComplete(() =>
		{
			if (onHideCompleteCallback != null)
			{
				onHideCompleteCallback();
			}
		});
	}

	private void UpdateTicketCounters()
	{
		UITicketCounter[] counters = FindObjectsOfType<UITicketCounter>();

		foreach (UITicketCounter counter in counters)
		{
			counter.UpdateTicketCounter();
		}
	}


	public void PurchaseSuccessful(TicketCurrencyAmount amount)
	{
		// The amount's integer value is capped at 20 tickets: a value of 5 flies 5 tickets, and a
		// value of 50 flies 20.
		int count = Mathf.Min(20, (int)amount);

		VelveZo.Core.AsyncHelper.StartCoroutine(TicketPurchaseSequence(count), () =>
		{
			CloseMenu();
		});
	}

	public IEnumerator TicketPurchaseSequence(int ticketCount)
	{
		// If MinBuyTime has already passed, this loop exits at once, and otherwise it waits one
		// frame at a time.
		while (!_canBuy)
		{
			yield return null;
		}

		// The spinner shrinks away completely before any ticket appears.
		Tween spinnerTween = SpinnerIcon.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack);

		yield return spinnerTween.WaitForCompletion();

		List<RectTransform> flyingTickets = new List<RectTransform>();

		Sequence flySequence = DOTween.Sequence();

		for (int i = 0; i < ticketCount; ++i)
		{
			RectTransform flyingTicket = Instantiate(FlyingTicketPrototype);
			flyingTicket.SetParent(FlyingTicketPrototype.parent);
			flyingTicket.name = "Flying Ticket " + i;
			flyingTicket.transform.localScale = Vector3.zero;
			flyingTicket.gameObject.SetActive(true);
			// The integer overload of Random.Range excludes its maximum, so the tilt is a whole
			// number from -20 to 19 degrees.
			flyingTicket.transform.localEulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range(-20, 20));

			flyingTickets.Add(flyingTicket);

			flyingTicket.position = TicketFlyOrigin.position;

			float individualFlyDuration = UnityEngine.Random.Range(0.4f, 0.5f);
			float individualDelay = UnityEngine.Random.Range(0.0f, 0.15f);

			// Fewer tickets are drawn larger: 1 ticket gives 3, 2 give 2, and 3 or more give 1,
			// each multiplied by a random 0.8 to 1.2.
			float endScale = Mathf.Max(1f, 4f - ticketCount) * UnityEngine.Random.Range(0.8f, 1.2f);
			float scatterRange = 7f;

			flySequence.Insert(0.0f, flyingTicket.DOScale(Vector3.one * endScale, individualFlyDuration).SetEase(Ease.OutBack).SetDelay(individualDelay));
			// The scatter phase ends by 0.65 s at the latest (0.15 s delay plus 0.5 s), before the
			// flight starts at 0.75 s or later, so the two moves never overlap.
			flySequence.Insert(0.0f, flyingTicket.DOBlendableMoveBy(UnityEngine.Random.insideUnitCircle * scatterRange, individualFlyDuration).SetEase(Ease.OutExpo).SetDelay(individualDelay));

			float flyTicketDelay = UnityEngine.Random.Range(0.75f, 1.0f);
			float individualFlyDuration2 = UnityEngine.Random.Range(1.0f, 1.2f);

			flySequence.Insert(flyTicketDelay, flyingTicket.DOMove(TicketFlyTarget.position, individualFlyDuration2).SetEase(Ease.InQuint));

			float scaleInDuration = individualFlyDuration2 * 0.1f;

			// The shrink and un-rotate fill the last 10% of the flight. For example, a delay of
			// 0.8 s and a flight of 1.1 s give 0.11 s starting at 1.79 s, finishing just as the
			// ticket reaches the target.
			flySequence.Insert(flyTicketDelay + individualFlyDuration2 - scaleInDuration, flyingTicket.DOScale(Vector3.zero, scaleInDuration).SetEase(Ease.InBack));
			flySequence.Insert(flyTicketDelay + individualFlyDuration2 - scaleInDuration, flyingTicket.DOLocalRotate(Vector3.zero, scaleInDuration).SetEase(Ease.InOutQuad));
		}

		TicketFlyParticles.Play();

		// The counters refresh as the tickets launch, not when they land.
		UpdateTicketCounters();

		// The sequence lasts at most 2.2 s (1.0 s delay plus 1.2 s flight).
		yield return flySequence.WaitForCompletion();
	}

	

	public void PurchaseFailed()
	{
		ErrorWindow.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack).OnComplete(() =>
		{
			// Only once the window is fully shown does the back button start working.
			ScrimButton.interactable = true;
		});
	}
}
