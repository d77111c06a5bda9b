/*
 * Connects in-app store purchases to the PlayFab-backed ticket economy. BuyTickets stores the
 * caller's callback in _purchaseCallback and starts a store purchase by product name. The store
 * later calls ProcessPurchase, which grants the matching currency through playFabEconomy, logs
 * analytics once the grant succeeds and fires that stored callback; OnPurchaseFailed fires it with
 * false instead. Ticket reads and consumption go straight to playFabEconomy and answer with a
 * fallback value (0, null or false) when it is unavailable or not logged in.
 */
using PlayFab.ClientModels;
using VelveZo.Core.GameInstancing;
using Ralrania.PlayFabInterface;
using Ralrania.PlayFabInterface.Inventory;
using VelveZo.Core;
using VelveZo.InAppPurchases;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using System;
using UnityEngine;

namespace Ralrania.Purchasing
{
    public class RalraniaPurchasingManager : PurchasingManager
    {
        /// <summary>
        /// Static so that the delegate passed to the base constructor, which runs before the
        /// instance exists, can use it.
        /// </summary>
        private static string _sDebugLog = "[RalraniaPurchasingManager]:";

        private PlayFabEconomy _playFabEconomy;

        /// <summary>
        /// Set by BuyTickets and read by ProcessPurchase or OnPurchaseFailed. It is never cleared,
        /// so a second BuyTickets before the first purchase ends replaces the first callback, and
        /// every later store event fires whichever callback was stored last.
        /// </summary>
        private Action<bool> _purchaseCallback;

        Ralrania.PlayFabInterface.PlayFabEconomy playFabEconomy
        {
            // Resolved lazily because the game controller may not exist when this manager is
            // built; while the controller is null this stays null and is retried on the next
            // access.
            get 
            {
                if (_playFabEconomy == null)
                {
                    RalraniaGameController ralraniaGameController = (RalraniaGameController)VelveZo.Core.GameInstancing.GameManager.main.gameController;
                    if (ralraniaGameController != null)
                    {
                        _playFabEconomy = ralraniaGameController.playFabManager.economy;
                    }
                }

                return _playFabEconomy;
            }
        }

        /// <summary>
        /// The base constructor receives the product database and an initialization callback that
        /// only logs whether initialization succeeded.
        /// </summary>
        public RalraniaPurchasingManager(ProductDatabase productDatabase) : base(productDatabase, delegate(bool success) {
            if (success)
            {
                UnityEngine.Debug.Log(string.Format("{0} Initialized the RalraniaPurchasingManager", _sDebugLog));
            }
            else
            {
                UnityEngine.Debug.Log(string.Format("{0} Could not initialize the RalraniaPurchasingManager", _sDebugLog));
            }
        })
        {
            UnityEngine.Debug.Log(string.Format("{0} Initializing RalraniaPurchasingManager.", _sDebugLog));
        }

        public void GetTicketCurrencyCount(Action<int> callback)
        {
            // Callers always get an answer: without a logged-in economy the callback still fires,
            // with 0.
            if (playFabEconomy != null && playFabEconomy.IsLoggedIn())
            {
                playFabEconomy.GetTicketCurrencyCount(callback);
            }
            else
            {
                UnityEngine.Debug.LogError(string.Format("{0} Could not get ticket count from PlayFabEconomy.", _sDebugLog));
                ActionHelper.FireAction<int>(callback, 0);
            }
        }

        public void GetTicketRechargeInfo(Action<VirtualCurrencyRechargeTime> callback)
        {
            // Uses the same guard as GetTicketCurrencyCount, but the fallback is null, which
            // ProcessPurchase's analytics record as "n/a".
            if (playFabEconomy != null && playFabEconomy.IsLoggedIn())
            {
                playFabEconomy.GetTicketRechargeInformation(callback);
            }
            else
            {
                UnityEngine.Debug.LogError(string.Format("{0} Could not get currency recharge information from PlayFabEconomy.", _sDebugLog));
                ActionHelper.FireAction<VirtualCurrencyRechargeTime>(callback, null);
            }
        }

        public void BuyTickets(TicketCurrencyAmount numberOfTickets, Action<bool> callback = null)
        {
            _purchaseCallback = callback;
            // The enum member name is used as the store product name, e.g.
            // TicketCurrencyAmount.tickets2 requests "tickets2". ProcessPurchase maps the product
            // back to the enum by parsing its productID.
            BuyConsumable(numberOfTickets.ToString());
        }
        
        public void ConsumeTickets(uint numberOfTickets, Action<bool> callback = null)
        {
            int realNumberOfTickets = (int)numberOfTickets;
            // Consuming zero tickets succeeds immediately without contacting the economy.
            if (realNumberOfTickets == 0)
            {
                ActionHelper.FireAction<bool>(callback, true);
                return;
            }

            if (playFabEconomy != null && playFabEconomy.IsLoggedIn())
            {
                // SeasonOne pass holders are not charged: their transaction reports true and no
                // tickets are removed.
                playFabEconomy.HasSeasonPass(Seasons.SeasonOne, delegate (bool hasPass)
                {
                    if (!hasPass)
                    {
                        // The balance is read first so a short balance fails with false instead of
                        // calling ConsumeTicketCurrency. For example, with 3 tickets, consuming 2
                        // goes ahead and consuming 5 fails.
                        playFabEconomy.GetTicketCurrencyCount((int amount) => {
                            if (amount >= realNumberOfTickets)
                            {
                                playFabEconomy.ConsumeTicketCurrency((uint)realNumberOfTickets, callback);
                            }
                            else
                            {
                                UnityEngine.Debug.LogWarning(string.Format("{0} User does not have enough tickets to complete the transaction.", _sDebugLog));
                                ActionHelper.FireAction<bool>(callback, false);
                            }
                        });
                    }
                    else
                    {
                        UnityEngine.Debug.Log(string.Format("{0} User has a season pass - transaction completed by default.", _sDebugLog));
                        ActionHelper.FireAction<bool>(callback, true);
                    }
                });
            }
            else
            {
                UnityEngine.Debug.LogError(string.Format("{0} Could not complete transaction.", _sDebugLog));
                ActionHelper.FireAction<bool>(callback, false);
            }
        }

        /// <summary>
        /// The base result is what the store receives. The success flag sent to _purchaseCallback
        /// only reports whether the product could be matched and parsed, because the currency
        /// grants below finish asynchronously and may still be pending when the callback fires.
        /// </summary>
        public override PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            bool success = true;

            PurchaseProcessingResult result = base.ProcessPurchase(args);

            // Looked up by the store definition id; an unknown id skips every grant and reports
            // false.
            PurchasableProduct product = _productDatabase.GetProductByName(args.purchasedProduct.definition.id);

            if (product != null)
            {
                //purchase was successful so save to appropriate stats is possible
                try
                {
                    // Case-insensitive parse of productID into TicketCurrencyAmount. A name that
                    // is not an enum member throws ArgumentException, which is caught below.
                    TicketCurrencyAmount ticketAmount = (TicketCurrencyAmount)System.Enum.Parse(typeof(TicketCurrencyAmount), product.productID, true);

                    // The season pass is a TicketCurrencyAmount member, but it grants season-pass
                    // currency instead of tickets.
                    if (ticketAmount == TicketCurrencyAmount.seasonOnePass)
                    {
                        playFabEconomy.AddSeasonPassCurrency(Ralrania.PlayFabInterface.Seasons.SeasonOne, delegate (bool s) {
                            // Analytics are sent only when the grant succeeded.
                            if (s)
                            {
                                ((RalraniaGameController)VelveZo.Core.GameInstancing.GameManager.main.gameController).purchasingManager.GetTicketRechargeInfo(delegate (VirtualCurrencyRechargeTime rechargeTime) {
                                    // The recharge info is fetched first so the event can carry
                                    // the seconds until the next recharge. The attribution
                                    // dictionary from adjustManager is then extended with purchase
                                    // details and logged as buy_seasonpass.
                                    Dictionary<string, object> attributions = ((RalraniaGameController)GameManager.main.gameController).adjustManager.GetAttributionAsDictionary();
                                    attributions.Add("season_index", 0);
                                    attributions.Add("season_name", Ralrania.PlayFabInterface.Seasons.SeasonOne.ToString());
                                    // Price and currency come from the store's localized metadata,
                                    // so they are in the buyer's local currency; the decimal price
                                    // is narrowed to float.
                                    attributions.Add("ticket_price", (float)GetProductInfo(product.productID, true).productMetadata.localizedPrice);
                                    attributions.Add("ticket_currency", GetProductInfo(product.productID, true).productMetadata.isoCurrencyCode);
                                    if (rechargeTime != null)
                                    {
                                        attributions.Add("ticket_timer", rechargeTime.SecondsToRecharge);
                                    }
                                    else
                                    {
                                        attributions.Add("ticket_time", "n/a");
                                    }

                                    ((RalraniaGameController)GameManager.main.gameController).appEventLogger.LogEvent("buy_seasonpass", attributions);

                                    // Facebook
                                    Dictionary<string, object> facebookParameters = new Dictionary<string, object>();
                                    // The key embeds season index 0, giving themummy_seasonpass_0.
                                    facebookParameters[string.Format("themummy_seasonpass_{0}", 0)] = GetProductInfo(product.productID, true).productID;
                                    ((RalraniaGameController)GameManager.main.gameController).facebookManager.LogPurchase((float)GetProductInfo(product.productID, true).productMetadata.localizedPrice, GetProductInfo(product.productID, true).productMetadata.isoCurrencyCode, facebookParameters);
                                });
                            }
                        });
                    }
                    else
                    {
                        playFabEconomy.AddTicketCurrency(ticketAmount, delegate (bool s) {
                            if (s)
                            {
                                ((RalraniaGameController)VelveZo.Core.GameInstancing.GameManager.main.gameController).purchasingManager.GetTicketRechargeInfo(delegate (VirtualCurrencyRechargeTime rechargeTime) {
                                    Dictionary<string, object> attributions = ((RalraniaGameController)GameManager.main.gameController).adjustManager.GetAttributionAsDictionary();
                                    // The enum's integer value is logged as the ticket count and
                                    // also goes into the parameter key below, so a member with
                                    // value 10 gives themummy_10_tickets.
                                    attributions.Add("num_tickets_bought", (int)ticketAmount);
                                    attributions.Add("ticket_price", (float)GetProductInfo(product.productID, true).productMetadata.localizedPrice);
                                    attributions.Add("ticket_currency", GetProductInfo(product.productID, true).productMetadata.isoCurrencyCode);
                                    if (rechargeTime != null)
                                    {
                                        attributions.Add("ticket_timer", rechargeTime.SecondsToRecharge);
                                    }
                                    else
                                    {
                                        attributions.Add("ticket_time", "n/a");
                                    }

                                    ((RalraniaGameController)GameManager.main.gameController).appEventLogger.LogEvent("buy_ticket", attributions);

                                    // Facebook
                                    Dictionary<string, object> facebookParameters = new Dictionary<string, object>();
                                    facebookParameters[string.Format("themummy_{0}_tickets", (int)ticketAmount)] = GetProductInfo(product.productID, true).productID;
                                    ((RalraniaGameController)GameManager.main.gameController).facebookManager.LogPurchase((float)GetProductInfo(product.productID, true).productMetadata.localizedPrice, GetProductInfo(product.productID, true).productMetadata.isoCurrencyCode, facebookParameters);                                    
                                });
                            }
                        });
                    }

                    // Every recognised product, pass or ticket pack, also grants ad-free currency
                    // with no callback. It is issued right after the grant request, without
                    // waiting for that grant's outcome.
                    playFabEconomy.AddAdFreeCurrency(null);
                }
                catch (System.ArgumentException e)
                {
                    // Only reached when productID names no enum member. The throw happens before
                    // any grant, so nothing is granted and the callback gets false.
                    UnityEngine.Debug.LogError(string.Format("{0} Cannot match product {1} to any purchasable product!", _sDebugLog, product.productID));
                    UnityEngine.Debug.LogError(string.Format("{0} Error: {1}", _sDebugLog, e.ToString()));

                    success = false;
                }
            }
            else
            {
                UnityEngine.Debug.LogError(string.Format("{0} Could not match product to any known product in the database!", _sDebugLog));
                success = false;
            }


            // Fires once per processed purchase, before the asynchronous grants above report back.
            ActionHelper.FireAction<bool>(_purchaseCallback, success);


            return result;
        }

        
        /// <summary>
        /// Store-side failures, such as a cancelled or declined payment, grant nothing; they only
        /// log and report false to the stored callback.
        /// </summary>
        public override void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            UnityEngine.Debug.LogError(string.Format("{0} OnPurchaseFailed: FAIL. Product: '{1}', PurchaseFailureReason: {2}", _sDebugLog, product.definition.storeSpecificId, failureReason));
            ActionHelper.FireAction<bool>(_purchaseCallback, false);
        }
    }
}
