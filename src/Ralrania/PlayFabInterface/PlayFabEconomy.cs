/*
 * Wraps PlayFab virtual currency calls for tickets, an ad-free flag and per-season passes, each
 * identified by a two-letter currency code. Each public method maps its arguments to a code and
 * passes them to one of four internal helpers. Each helper waits on the manager's IsInitialized
 * queue, sends the request and reports through a callback. Ad-free and season-pass currencies act
 * as one-unit flags: they are granted only from a zero balance and removed by subtracting the
 * whole balance. On failure, HandlePlayFabError decides: a recoverable session error repeats the
 * same helper call, and any other failure hands the callback a failure value and fires OnError.
 */
using VelveZo.Core;
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Ralrania.Purchasing;
using UnityEngine;

namespace Ralrania.PlayFabInterface
{
    public class PlayFabEconomy
    {
        /// <summary>
        /// Raised after a failure that HandlePlayFabError did not treat as recoverable.
        /// PlayFabManager subscribes OnEconomyError to it during Initialize, so such an error
        /// reaches HandlePlayFabError a second time.
        /// </summary>
        public Action<PlayFabError> OnError;

        private static string _sDebugLog = "[PlayFabEcomony]:";

        /// <summary>
        /// These codes are sent to PlayFab and also used as keys into the returned inventory
        /// dictionaries. The count and recharge lookups index those dictionaries directly, so each
        /// code must be present there.
        /// </summary>
        const string _kTicketCurrencyCode = "TK";
        const string _kAdFreeCurrencyCode = "AD";
        const string _kSeasonOnePassCurrencyCode = "S1";

        PlayFabManager _playFabManager;

        public PlayFabEconomy(PlayFabManager playFabManager)
        {
            _playFabManager = playFabManager;
        }

        public void AddTicketCurrency(TicketCurrencyAmount amount, Action<bool> callback = null)
        {
            // The amount argument is converted to uint, and its numeric value is what gets added.
            AddCurrencyInternal(_kTicketCurrencyCode, (uint)amount, callback);
        }

        public void AddAdFreeCurrency(Action<bool> callback = null)
        {
            // Grants the single ad-free unit only when the balance is exactly 0. A failed count
            // arrives as -1 and takes the else branch, so it is logged as already owned and
            // reported as false.
            GetCurrencyCountInternal(_kAdFreeCurrencyCode, delegate (int amount) {
                if (amount == 0)
                {
                    AddCurrencyInternal(_kAdFreeCurrencyCode, 1, callback);
                }
                else
                {
                    Debug.LogWarning(String.Format("{0} User already has ad-free currency. No action will be taken,", _sDebugLog));
                    callback.FireAction(false);
                }
            });
        }

        public void AddSeasonPassCurrency(Seasons season, Action<bool> callback = null)
        {
            string seasonPassCurrency = null;
            // Only S1 has a currency code; any other season fails at once without a server call.
            switch(season)
            {
                case Seasons.S1:
                    seasonPassCurrency = _kSeasonOnePassCurrencyCode;
                    break;
                default:
                    Debug.LogError(String.Format("{0} Unknown season {1}", _sDebugLog, season));
                    callback.FireAction(false);
                    return;
            }

            // Follows the same one-unit rule as the ad-free grant: a balance of 0 adds 1, and
            // anything else, including -1 from a failed count, reports false.
            GetCurrencyCountInternal(seasonPassCurrency, delegate (int amount) {
                if (amount == 0)
                {
                    AddCurrencyInternal(seasonPassCurrency, 1, callback);
                }
                else
                {
                    Debug.LogWarning(String.Format("{0} User already has season pass {1}. No action will be taken,", _sDebugLog, seasonPassCurrency));
                    callback.FireAction(false);
                }
            });
        }

        public void ConsumeTicketCurrency(uint amount, Action<bool> callback = null)
        {
            // Subtracts directly without reading the balance first, so the server result decides
            // the outcome.
            ConsumeCurrencyInternal(_kTicketCurrencyCode, amount, callback);
        }

        public void ForcefullyRemoveAdFreeCurrency(Action<bool> callback = null)
        {
            // Reads the balance and subtracts all of it, so a balance of 3 sends a subtraction of
            // 3. A zero balance, or -1 from a failed read, reports true without sending anything.
            GetCurrencyCountInternal(_kAdFreeCurrencyCode, delegate (int amount) {
                if(amount > 0)
                {
                    ConsumeCurrencyInternal(_kAdFreeCurrencyCode, (uint)amount, callback);
                }
                else
                {
                    callback.FireAction(true);
                }
            });
        }

        public void ForcefullyRemoveTicketCurrency(Action<bool> callback = null)
        {
            // Clears the whole ticket balance the same way; a balance of 0 or a failed read
            // reports true.
            GetCurrencyCountInternal(_kTicketCurrencyCode, delegate (int amount) {
                if (amount > 0)
                {
                    ConsumeCurrencyInternal(_kTicketCurrencyCode, (uint)amount, callback);
                }
                else
                {
                    callback.FireAction(true);
                }
            });
        }

        public void ForcefullyRemoveSeasonPassCurrency(Seasons season, Action<bool> callback = null)
        {
            string seasonPassCurrency = null;
            // Maps the season to its code with the same rule as AddSeasonPassCurrency.
            switch (season)
            {
                case Seasons.S1:
                    seasonPassCurrency = _kSeasonOnePassCurrencyCode;
                    break;
                default:
                    Debug.LogError(String.Format("{0} Unknown season {1}", _sDebugLog, season));
                    callback.FireAction(false);
                    return;
            }

            // Subtracts the whole season-pass balance; a zero balance or a failed read counts as
            // already removed.
            GetCurrencyCountInternal(seasonPassCurrency, delegate (int amount) {
                if (amount > 0)
                {
                    ConsumeCurrencyInternal(seasonPassCurrency, (uint)amount, callback);
                }
                else
                {
                    callback.FireAction(true);
                }
            });

        }

        public void ForcefullyRemoveAllSeasonPassCurrencies(Action<bool> callback = null)
        {
            // Distinct keeps enum members that share a numeric value from being processed twice.
            List<Seasons> allSeasons = new List<Seasons>(((Seasons[])Enum.GetValues(typeof(Seasons))).Distinct());

            int currenciesToClear = 0;
            // Results are combined with AND, so once one season reports false, every later report
            // stays false.
            bool success = true;
            foreach(Seasons season in allSeasons)
            {
                ForcefullyRemoveSeasonPassCurrency(season, delegate (bool result) {
                    currenciesToClear--;
                    success = success && result;

                    if(currenciesToClear <= 0)
                    {
                        callback.FireAction(success);
                    }
                });
            }
        }

        public void GetTicketCurrencyCount(Action<int> callback = null)
        {
            GetCurrencyCountInternal(_kTicketCurrencyCode, callback);
        }

        public void HasAdFreeCurrency(Action<bool> callback = null)
        {
            // Any balance of 1 or more counts as owned; a failed read gives -1 and therefore
            // false.
            GetCurrencyCountInternal(_kAdFreeCurrencyCode, delegate (int amount)
            {
                callback.FireAction(amount >= 1);
            });
        }

        public void HasSeasonPass(Seasons season, Action<bool> callback = null)
        {
            string seasonPassCurrency = null;
            switch (season)
            {
                case Seasons.S1:
                    seasonPassCurrency = _kSeasonOnePassCurrencyCode;
                    break;
                default:
					Debug.LogError(String.Format("{0} Unknown season {1}", _sDebugLog, season));
                    callback.FireAction(false);
                    return;
            }

            // As with the ad-free check, a failed read (-1) reports false.
            GetCurrencyCountInternal(seasonPassCurrency, delegate (int amount)
            {
                callback.FireAction(amount >= 1);
            });
        }

        public bool IsLoggedIn()
        {
            return _playFabManager.IsLoggedIn();
        }

        public void GetTicketRechargeInformation(Action<VirtualCurrencyRechargeTime> callback = null)
        {
            // The callback receives the ticket code's recharge entry, or null when the inventory
            // request fails without recovery.
            GetCurrencyRechargeInformationInternal(_kTicketCurrencyCode, callback);
        }


        void AddCurrencyInternal(string currency, uint amount, Action<bool> callback)
        {
            _playFabManager.IsInitialized(() => {
                // The uint amount is cast to int unchecked, so it must not exceed int.MaxValue or
                // the request carries a negative amount.
                AddUserVirtualCurrencyRequest addRequest = new AddUserVirtualCurrencyRequest
                {
                    VirtualCurrency = currency,
                    Amount = (int)amount
                };
                PlayFabClientAPI.AddUserVirtualCurrency(addRequest, delegate (ModifyUserVirtualCurrencyResult success)
                {
                    Debug.Log(String.Format("{0} Added {1} {2}s successfully.", _sDebugLog, amount, currency));
                    callback.FireAction(true);
                }, delegate (PlayFabError failure)
                {
                    Debug.LogWarning(String.Format("{0} Could not complete transaction for {1} {2}s", _sDebugLog, amount, currency));
                    Debug.LogError(String.Format("{0} Error report: {1}", _sDebugLog, failure.GenerateErrorReport()));

                    // HandlePlayFabError returns true only for session errors after it has
                    // requested a reconnect. The whole add is then sent again with the same
                    // currency, amount and callback.
                    if (_playFabManager.HandlePlayFabError(failure))
                    {
                        AddCurrencyInternal(currency, amount, callback);
                    }
                    else
                    {
                        // The callback learns of the failure before OnError fires.
                        callback.FireAction(false);
                        OnError.FireAction(failure);
                    }
                }, null);
            });
        }

        void ConsumeCurrencyInternal(string currency, uint amount, Action<bool> callback)
        {
            _playFabManager.IsInitialized(() => {
                SubtractUserVirtualCurrencyRequest consumeRequest = new SubtractUserVirtualCurrencyRequest
                {
                    VirtualCurrency = currency,
                    Amount = (int)amount
                };
                PlayFabClientAPI.SubtractUserVirtualCurrency(consumeRequest, delegate (ModifyUserVirtualCurrencyResult success)
                {
                    // Logs the change and code taken from the server result rather than the
                    // requested values.
                    Debug.Log(String.Format("{0} Successfully consumed {1} {2}s", _sDebugLog, success.BalanceChange, success.VirtualCurrency));
                    callback.FireAction(true);
                }, delegate (PlayFabError failure)
                {
                    Debug.LogWarning(String.Format("{0} Could not consume {1} {2}s", _sDebugLog, amount, currency));
                    Debug.LogError(String.Format("{0} Error Report: {1}", _sDebugLog, failure.GenerateErrorReport()));

                    if(_playFabManager.HandlePlayFabError(failure))
                    {
                        ConsumeCurrencyInternal(currency, amount, callback);
                    }
                    else
                    {
                        callback.FireAction(false);
                        OnError.FireAction(failure);
                    }
                }, null);

            });
        }

        void GetCurrencyCountInternal(string currency, Action<int> callback)
        {
            _playFabManager.IsInitialized(() => {
                GetUserInventoryRequest getInvRequest = new GetUserInventoryRequest();
                // Fetches the full inventory in order to read one balance from its VirtualCurrency
                // dictionary.
                PlayFabClientAPI.GetUserInventory(getInvRequest, delegate (GetUserInventoryResult success) {
                    Debug.Log(String.Format("{0} Successfully retreived the user's inventory.", _sDebugLog));
					Debug.Log(String.Format("{0} The user has {1} {2}s", _sDebugLog, success.VirtualCurrency[currency],  currency));
                    callback.FireAction(success.VirtualCurrency[currency]);
                }, delegate (PlayFabError failure) {
                    Debug.LogWarning(String.Format("{0} Could not retreive user's inventory.", _sDebugLog));
                    Debug.LogError(String.Format("{0} Error Report: {1}", _sDebugLog, failure.GenerateErrorReport()));

                    if (_playFabManager.HandlePlayFabError(failure))
                    {
                        GetCurrencyCountInternal(currency, callback);
                    }
                    else
                    {
                        // -1 marks a failed read. Callers compare against 0 and 1, so it never
                        // counts as an owned balance.
                        callback.FireAction(-1);
                        OnError.FireAction(failure);
                    }
                }, null);
            } );
        }

        void GetCurrencyRechargeInformationInternal(string currency, Action<VirtualCurrencyRechargeTime> callback)
        {
            _playFabManager.IsInitialized(() => {
                GetUserInventoryRequest getInvRequest = new GetUserInventoryRequest();
                PlayFabClientAPI.GetUserInventory(getInvRequest, delegate (GetUserInventoryResult success) {
                    Debug.Log(String.Format("{0} Successfully retreived the user's inventory.", _sDebugLog));
                    // Both SecondsToRecharge and RechargeTime come from the entry for this code.
                    Debug.Log(String.Format("{0} The user will generate a new {1} in {2} seconds at {3}", _sDebugLog, currency, success.VirtualCurrencyRechargeTimes[currency].SecondsToRecharge, success.VirtualCurrencyRechargeTimes[currency].RechargeTime));
                    callback.FireAction(success.VirtualCurrencyRechargeTimes[currency]);
                }, delegate (PlayFabError failure) {
                    Debug.LogWarning(String.Format("{0} Could not retreive user's inventory.", _sDebugLog));
                    Debug.LogError(String.Format("{0} Error Report: {1}", _sDebugLog, failure.GenerateErrorReport()));

                    if (_playFabManager.HandlePlayFabError(failure))
                    {
                        GetCurrencyRechargeInformationInternal(currency, callback);
                    }
                    else
                    {
                        // A null value tells the caller the request failed without recovery.
                        callback.FireAction(null);
                        OnError.FireAction(failure);
                    }
                }, null);
            });
        }

    }
}
