/*
 * Serializable wrappers that hold a ticket amount and forward a buy or consume request for it to
 * the purchasing manager of the running game controller, which must be a RalraniaGameController.
 * The result arrives later through the optional callback.
 */
using System;
using VelveZo.Core.GameInstancing;
using UnityEngine;

namespace Ralrania.Purchasing
{
    [Serializable]
    public class BuyTransaction
	{
        [SerializeField] private TicketCurrencyAmount _ticketAmount = TicketCurrencyAmount.tickets2;
        public TicketCurrencyAmount amount
        {
            get { return _ticketAmount; }
        }

        public BuyTransaction(TicketCurrencyAmount ticketAmount)
        {
            _ticketAmount = ticketAmount;
        }

        /// <summary>
        /// The controller is looked up at call time rather than cached, so the request goes to
        /// whichever game controller is current.
        /// </summary>
        public void BuyTickets(Action<bool> callback = null)
        {
            RalraniaGameController ralraniaGC = (RalraniaGameController)GameManager.main.gameController;
            ralraniaGC.purchasingManager.BuyTickets(_ticketAmount, callback);
        }
	}

    [Serializable]
    public class ConsumeTransaction
    {
        [SerializeField] private uint _ticketAmount = 1;
        public uint amount
        {
            get { return _ticketAmount; }
        }

        public ConsumeTransaction(int amount)
        {
            _ticketAmount = (uint)amount;
        }

        public void ConsumeTickets(Action<bool> callback = null)
        {
            RalraniaGameController ralraniaGC = (RalraniaGameController)GameManager.main.gameController;
            ralraniaGC.purchasingManager.ConsumeTickets(_ticketAmount, callback);
        }

    }
}
