/*
 * Shows the player's ticket count, scaling in from zero the first time a count arrives. Once
 * PlayFab reports it is initialized, UpdateTicketCounter checks for the season pass and then
 * fetches the count, and UpdateCountdownInfo fetches the seconds until the next recharge. With no
 * pass and zero tickets, Update swaps the count for a countdown five seconds after the count last
 * changed. When that countdown expires, Update refetches both. A season pass replaces the count
 * with fixed display text.
 */
using DG.Tweening;
using VelveZo.Core.GameInstancing;
using UnityEngine;
using UnityEngine.UI;
using Ralrania.PlayFabInterface;
using PlayFab.ClientModels;
using System;

public class UITicketCounter: MonoBehaviour
{
    [Header("Internal References")]
    [SerializeField]
    private Image _plusImage;
    [SerializeField]
    private Image _ticketImage;
    [SerializeField]
    private Text _timerText;
    [SerializeField]
    private Text _ticketCountText;
    [SerializeField]
    private Button _storeButton;
    [SerializeField]
    private Animation _spendAnimation;

    [Header("Season Pass")]
    [SerializeField]
    private int _seasonPassAmount;
    [SerializeField]
    private string _seasonPassDisplayText;

    /// <summary>
    /// -1 is below any real count, so the first fetched value always differs and sets the text.
    /// Because -1 &gt; value is false, that first fetch also skips the spend animation.
    /// </summary>
    private int _currentCount = -1;
    private bool _isShowing;
    private bool _hasSeasonPass;
    private VirtualCurrencyRechargeTime _rechargeInfo;
    private DateTime? _estimatedRechargeTime;
    /// <summary>
    /// Set to 5 seconds whenever the displayed count changes. It counts down only while the
    /// zero-ticket branch in Update is active.
    /// </summary>
    private float _delayBeforeShowingTimer;

    private void Awake()
    {
        if(GameManager.main)
        {
            var ralrania = ((RalraniaGameController)GameManager.main.gameController);
            // With no controller, the counter keeps its prefab scale and text and never fetches
            // anything.
            if (ralrania == null) return;

            _ticketCountText.text = string.Empty;
            transform.localScale = Vector3.zero;

            _isShowing = false;

            ralrania.playFabManager.IsInitialized(() =>
            {
                UpdateTicketCounter();
                UpdateCountdownInfo();
            });
        }
    }

    private void Update()
    {
        // The countdown needs all three conditions: no pass, zero tickets, and recharge info
        // already fetched.
        if (!_hasSeasonPass && _currentCount == 0 && _rechargeInfo != null)
        {
            if (_delayBeforeShowingTimer < 0)
            {
                _timerText.gameObject.SetActive(true);
                _ticketCountText.gameObject.SetActive(false);
            }
            else
            {
                _delayBeforeShowingTimer -= Time.deltaTime;
            }

            // On expiry, drop the recharge info and fetch the count and the next recharge time
            // again. Null info keeps this branch off until new info arrives.
            if (_estimatedRechargeTime == null || _estimatedRechargeTime <= DateTime.Now)
            {
                _rechargeInfo = null;
                _estimatedRechargeTime = null;
                UpdateTicketCounter();
                UpdateCountdownInfo();
                _timerText.text = "00:00:00";
            }
            else
            {
                var displayTime = _estimatedRechargeTime.Value - DateTime.Now;
                // The format depends on the time left: 1 day 2 h 3 min 4 s shows "1:02:03:04", 2 h
                // 5 min shows "2:05:00", and 45 min 9 s shows "45:09".
                if (displayTime.TotalDays > 1)
                {
                    _timerText.text = string.Format("{0}:{1:00}:{2:00}:{3:00}", displayTime.Days, displayTime.Hours, displayTime.Minutes, displayTime.Seconds);
                }
                else if (displayTime.TotalHours > 1)
                {
                    _timerText.text = string.Format("{0}:{1:00}:{2:00}", displayTime.Hours, displayTime.Minutes, displayTime.Seconds);
                }
                else
                {
                    _timerText.text = string.Format("{0:00}:{1:00}", displayTime.Minutes, displayTime.Seconds);
                }
            }
        }
        else
        {
            _timerText.gameObject.SetActive(false);
            _ticketCountText.gameObject.SetActive(true);
        }
    }

    private void UpdateCountdownInfo()
    {
        if (GameManager.main)
        {
            var ralrania = ((RalraniaGameController)GameManager.main.gameController);
            ralrania.purchasingManager.GetTicketRechargeInfo(info =>
            {
                // A null reply leaves any earlier recharge info in place.
                if(info != null)
                {
                    _rechargeInfo = info;
                    // Converts the relative seconds into an absolute local time, so Update can
                    // compare it against DateTime.Now every frame.
                    _estimatedRechargeTime = DateTime.Now + new TimeSpan(0, 0, _rechargeInfo.SecondsToRecharge);
                }
            });
        }
    }

    public void Init(Action onStoreButtonPressedCallback)
    {
        _storeButton.onClick.AddListener(() => onStoreButtonPressedCallback());
    }

    public void UpdateTicketCounter()
    {
        if (GameManager.main)
        {
            var ralrania = ((RalraniaGameController)GameManager.main.gameController);
            ralrania.playFabManager.IsInitialized(() =>
            {
                // The callbacks nest so the pass flag is already known before the count is
                // handled.
                ralrania.playFabManager.economy.HasSeasonPass(Seasons.SeasonOne, hasPass =>
                {
                    _hasSeasonPass = hasPass;

                    ralrania.purchasingManager.GetTicketCurrencyCount(value =>
                    {
                        if(!_isShowing)
                        {
                            transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutQuad);
                            _isShowing = true;
                        }

                        if (_hasSeasonPass)
                        {
                            _ticketCountText.text = _seasonPassDisplayText;
                        }
                        else if (_currentCount != value)
                        {
                            _ticketCountText.text = value.ToString();

                            // Only a drop in the count plays the spend animation; a rise just
                            // updates the text.
                            if (_currentCount > value)
                            {
                                PlaySpendAnimation();
                            }
                            _delayBeforeShowingTimer = 5;
                        }

                        _currentCount = value;
                    });
                });
            });
        }
    }

    public void PlaySpendAnimation()
    {
        _spendAnimation.Play();
    }

    public void Hide()
    {
        // Hide and Show only tween the scale; neither one changes _isShowing.
        transform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InOutQuad);
    }

    public void Show()
    {
        transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.InOutQuad);
    }
}
