/*
 * Runs a modal store window that lists ticket products, shows a countdown to the next free ticket,
 * and starts purchases through a child purchase overlay. Awake hides the window, builds one store
 * item per product, and asks the player-data service whether a season pass is owned. ShowMenu
 * waits in a coroutine until that answer sets _isReadyToShow, then scales the window in. Update
 * polls network reachability and the recharge time every frame. A purchase pushes a purchase
 * overlay onto a local stack; while that overlay exists, further purchases are refused, and a
 * successful purchase closes the store once the overlay hides itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ralrania.PlayFabInterface;
using Ralrania.Purchasing;
using DG.Tweening;
using VelveZo.Core;
using VelveZo.Core.GameInstancing;
using VelveZo.InAppPurchases;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

public class UIStoreOverlay : UIOverlayMenu
{
    [Header("Prefab References")]
    public UIPurchaseOverlay PurchasingOverlayPrefab;

    [Header("Internal References")]
    public Image Scrim;
    public Button ScrimButton;
    public RectTransform Window;
    public Text TitleText;

    [Space]
    public Button CloseButton;

    [Space]
    public RectTransform StoreItemParent;
    public UIStoreItem StoreItemPrototype;

    [Space]
    public RectTransform FreeTicketParent;
    public Text FreeTicketText;

    [Space]
    public RectTransform StandardWindowContents;

    public RectTransform SeasonPassOwnedContents;

    [Header("Messages")]
    public string DefaultTitle = "GET MORE TICKETS";

    public string NoTicketsTitle = "OUT OF TICKETS";
    public string FreeTicketsFormat = "Next free ticket in {0}";

    private Color _scrimColor;
    private Color _scrimHiddenColor;
    private RalraniaGameController _gameController;

    /// <summary>
    /// Keyed by product ID, and Dictionary.Add throws if two products share an ID.
    /// </summary>
    private Dictionary<string, UIStoreItem> _storeItems = new Dictionary<string, UIStoreItem>();
    private UIPurchaseOverlay _purchasingOverlay;
    private UIOverlayMenuStack _overlayStack;
    /// <summary>
    /// Awake sets this to false, and only the season-pass callback in
    /// AdjustContentBasedOnTicketCount sets it back to true, which releases the wait in
    /// ShowMenuWhenReady.
    /// </summary>
    private bool _isReadyToShow = true;

    /// <summary>
    /// True from the moment a purchase overlay is created until that overlay raises OnMenuHideSelf,
    /// whose handler clears the field.
    /// </summary>
    private bool IsPurchaseInProgress
    {
        get
        {
            return _purchasingOverlay != null;
        }
    }

    /// <summary>
    /// Local wall-clock time when the next free ticket is expected; null until recharge info
    /// arrives and again after the countdown reaches zero.
    /// </summary>
    private DateTime? _estimatedRechargeTime = null;

    private void Awake()
    {
        // Destroy is deferred to the end of the frame, so the rest of Awake still runs even when
        // this check finds no connection.
        CheckNetworkReachability();

        // The scrim's inspector color is the shown state, and the hidden state is the same color
        // with alpha 0, so the tweens change only transparency.
        _scrimColor = Scrim.color;
        _scrimHiddenColor = _scrimColor;
        _scrimHiddenColor.a = 0f;

        SeasonPassOwnedContents.gameObject.SetActive(false);
        StandardWindowContents.gameObject.SetActive(true);

        _isReadyToShow = false;

        // The window starts at zero scale so that ShowMenuWhenReady can scale it in from nothing.
        Window.transform.localScale = Vector3.zero;

        CloseButton.onClick.AddListener(() => { CloseMenu(); });
        ScrimButton.onClick.AddListener(() => { CloseMenu(); });

        _gameController = GameManager.main.gameController as RalraniaGameController;

        FreeTicketParent.gameObject.SetActive(false);
        
        TitleText.text = DefaultTitle;
        // Starts an asynchronous query, and the countdown only appears once its callback sets
        // _estimatedRechargeTime.
        UpdateCountdownInfo();

        // Purchase overlays opened from this store are pushed onto this component's own stack.
        _overlayStack = gameObject.AddComponent<UIOverlayMenuStack>();

        BuildStore();
    }

    private void Update()
    {
        CheckNetworkReachability();

        if (_estimatedRechargeTime != null)
        {
            // Once the target time has passed, the panel is hidden and recharge info is requested
            // again; for example, a reply with SecondsToRecharge of 600 sets the new target ten
            // minutes ahead.
            if (_estimatedRechargeTime <= DateTime.Now)
            {
                _estimatedRechargeTime = null;
                FreeTicketParent.gameObject.SetActive(false);

                UpdateCountdownInfo();
            }
            else
            {
                // Recomputed every frame from the remaining span; for example, 2 h 5 min left
                // gives "Next free ticket in 2 hours, 5 minutes".
                FreeTicketText.text = string.Format(FreeTicketsFormat, ToReadableString(_estimatedRechargeTime.Value - DateTime.Now));
                FreeTicketParent.gameObject.SetActive(true);
            }
        }
        else
        {
            FreeTicketParent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Wording gets coarser as the span grows. For example, 7.6 h gives "8 hours", 1.5 h gives "1
    /// hour, 30 minutes", and 45 s gives "45 seconds ".
    /// </summary>
    public static string ToReadableString(TimeSpan span)
    {
        string formatted = string.Empty;
        
        // Above five hours, only the rounded total is shown, so 5.4 h gives "5 hours" and the
        // plural is fixed.
        if (span.TotalHours > 5)
        {
            formatted = string.Format("{0:0} hours", span.TotalHours);

            return formatted;
        }

        if (span.TotalHours >= 1)
        {
            // From one to five hours, Hours and Minutes are whole components and the seconds are
            // dropped, so 2 h 59 min 50 s gives "2 hours, 59 minutes".
            formatted = string.Format("{0:0} hour{1}, {2} minute{3}", span.Hours, span.Hours == 1 ? string.Empty : "s", span.Minutes, span.Minutes == 1 ? string.Empty : "s");

            return formatted;
        }

        if (span.TotalMinutes > 5)
        {
            // From five minutes to one hour, the total minutes are rounded by {0:0}, so 12.7 min
            // gives "13 minutes".
            formatted = string.Format("{0:0} minute{1}", span.TotalMinutes, span.TotalMinutes == 1 ? string.Empty : "s");

            return formatted;
        }

        if (span.TotalMinutes >= 1)
        {
            // From one to five minutes, both components are shown, so 3 min 20 s gives "3 minutes,
            // 20 seconds " with the format's trailing space.
            formatted = string.Format("{0:0} minute{1}, {2} second{3} ", span.Minutes, span.Minutes == 1 ? string.Empty : "s", span.Seconds, span.Seconds == 1 ? string.Empty : "s");
        }
        else
        {
            // Under one minute, only Seconds is shown, so a span of less than one second gives "0
            // seconds ".
            formatted = string.Format("{0} second{1} ", span.Seconds, span.Seconds == 1 ? string.Empty : "s");
        }

        if (string.IsNullOrEmpty(formatted))
        {
            formatted = "0 seconds";
        }

        return formatted;
    }

    private void CheckNetworkReachability()
    {
        // Called every frame, so losing the connection while open closes the store and takes it
        // off the overlay stack, as closing it does.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ConnectionError.Show();
            OnMenuHideSelf();
            Destroy(gameObject);
        }
    }

    private void AdjustContentBasedOnTicketCount()
    {
        if (GameManager.main)
        {
            // This is a direct cast, unlike the as-cast in Awake, so a controller of another type
            // throws InvalidCastException here.
            RalraniaGameController ralrania = (RalraniaGameController)GameManager.main.gameController;

            // The callbacks are nested: wait for the player-data service to initialize, then ask
            // about the season pass, then, without a pass, fetch the ticket count to choose the
            // title.
            ralrania.playFabManager.IsInitialized(() =>
                {
                    ralrania.playFabManager.economy.HasSeasonPass(Seasons.SeasonOne, (bool hasPass) =>
                        {
                            if (hasPass == false)
                            {
                                SeasonPassOwnedContents.gameObject.SetActive(false);
                                StandardWindowContents.gameObject.SetActive(true);

                                ralrania.purchasingManager.GetTicketCurrencyCount((int value) =>
                                    {
                                        // Only a count of exactly zero switches to the
                                        // out-of-tickets title.
                                        if (value == 0)
                                        {
                                            TitleText.text = NoTicketsTitle;
                                        }
                                        else
                                        {
                                            TitleText.text = DefaultTitle;
                                        }
                                    });
                            }
                            else
                            {
                                StandardWindowContents.gameObject.SetActive(false);
                                SeasonPassOwnedContents.gameObject.SetActive(true);
                            }

                            // This is set after the pass check whether or not the ticket count has
                            // returned, so the window may open before the title is updated.
                            _isReadyToShow = true;
                        });
                });
        }
    }

    private void UpdateCountdownInfo()
    {
        if (GameManager.main)
        {
            RalraniaGameController ralrania = (RalraniaGameController)GameManager.main.gameController;

            ralrania.purchasingManager.GetTicketRechargeInfo((VirtualCurrencyRechargeTime info) =>
                {
                    // A null info leaves any earlier target unchanged, so no countdown appears if
                    // none was set.
                    if (info != null)
                    {
                        _estimatedRechargeTime = DateTime.Now + new TimeSpan(0, 0, info.SecondsToRecharge);
                    }
                });
        }
    }

    public override void ShowMenu(Action onShowCompleteCallback = null)
    {
        // The scrim fades in at once, while the window waits for readiness.
        Scrim.DOColor(_scrimColor, 0.2f);

        StartCoroutine(ShowMenuWhenReady(onShowCompleteCallback));
    }

    private IEnumerator ShowMenuWhenReady(Action onShowCompleteCallback = null)
    {
        while (_isReadyToShow == false)
        {
            yield return null;
        }

        Sequence showSequence = DOTween.Sequence();
        showSequence.Insert(0, Window.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack));
        showSequence.OnComplete(() =>
            {
                if (onShowCompleteCallback != null)
                {
                    onShowCompleteCallback();
                }

                // HideMenu disables these buttons at its start, and they are enabled here only
                // after the scale-in completes.
                CloseButton.interactable = true;
                ScrimButton.interactable = true;
            });
    }

    public override void HideMenu(Action onHideCompleteCallback = null)
    {
        CloseButton.interactable = false;
        ScrimButton.interactable = false;

        Sequence hideSequence = DOTween.Sequence();
        hideSequence.Insert(0, Scrim.DOColor(_scrimHiddenColor, 0.2f));
        hideSequence.Insert(0, Window.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack));
        hideSequence.OnComplete(() =>
        {
            if (onHideCompleteCallback != null)
            {
                onHideCompleteCallback();
            }
        });
    }

    private void BuildStore()
    {
        List<ProductInfo> allProductInfo = _gameController.purchasingManager.GetAllProductInfo(false);
        foreach (ProductInfo info in allProductInfo)
        {
            // Each item is a clone of the in-scene prototype, parented without keeping its world
            // position so that the layout places it.
            UIStoreItem newStoreItem = Instantiate(StoreItemPrototype);
            newStoreItem.transform.SetParent(StoreItemParent, false);

            newStoreItem.Init(info, DoPurchaseItem);

            _storeItems.Add(info.productID, newStoreItem);
        }

        // The prototype is hidden only after cloning, so the clones, made while it was active,
        // stay active.
        StoreItemPrototype.gameObject.SetActive(false);

        // Runs after the items exist, and its callbacks later choose which window contents to
        // show.
        AdjustContentBasedOnTicketCount();
    }

    private void DoPurchaseItem(string productID)
    {
        // Only one purchase runs at a time; a tap while the purchase overlay exists is logged and
        // ignored.
        if (IsPurchaseInProgress == false)
        {
            Debug.Log("Purchase item: " + productID);

            _purchasingOverlay = Instantiate(PurchasingOverlayPrefab);
            _overlayStack.PushOverlayMenu(_purchasingOverlay);

            // Clearing the field when the overlay hides itself allows purchasing again.
            _purchasingOverlay.OnMenuHideSelf += () =>
                {
                    _purchasingOverlay = null;
                };

            // The purchase starts only after the overlay has finished showing.
            _purchasingOverlay.ShowMenu(() =>
            {
                try
                {
                    // The product ID must name a TicketCurrencyAmount member, matched ignoring
                    // case; otherwise Enum.Parse throws ArgumentException, which is logged, and no
                    // purchase is made.
                    TicketCurrencyAmount ticketAmount = (TicketCurrencyAmount)Enum.Parse(typeof(TicketCurrencyAmount), productID, true);
                    _gameController.purchasingManager.BuyTickets(ticketAmount, (bool result) => OnPurchaseResult(result, ticketAmount));
                }
                catch (ArgumentException e)
                {
                    Debug.LogError(e);
                }
            });
        }
        else
        {
            Debug.LogFormat("Unable to purchase {0}. Purchase already in progress.", productID);
        }
    }

    private void OnPurchaseResult(bool success, TicketCurrencyAmount ticketAmount)
    {
        if (success)
        {
            // If the overlay has already hidden itself and cleared the field, the result is
            // dropped.
            if (_purchasingOverlay)
            {
                // This handler is added next to the one that clears _purchasingOverlay, so when
                // the success overlay hides, the store closes as well.
                _purchasingOverlay.OnMenuHideSelf += () =>
                {
                    CloseMenu();
                };

                _purchasingOverlay.PurchaseSuccessful(ticketAmount);
            }
        }
        else
        {
            if (_purchasingOverlay)
            {
                _purchasingOverlay.PurchaseFailed();
            }
        }
    }
}
