namespace Ralrania.PlayFabInterface
{
    /// <summary>
    /// One season so far: SeasonOne is the S1 currency.
    /// </summary>
    public enum Seasons
    {
        S1 = 0,
        SeasonOne = S1
    }
}
