namespace Ralrania.Purchasing
{
    /// <summary>
    /// Each name is a store product ID and each value the tickets it grants. The season pass
    /// grants no tickets; its value only sets how many tickets fly (at most 20).
    /// </summary>
    public enum TicketCurrencyAmount
    {
        tickets2 = 2,
        tickets5 = 5,
        seasonOnePass = 100
    }
}
