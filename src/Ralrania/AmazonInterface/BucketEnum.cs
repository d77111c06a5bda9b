namespace Ralrania.AmazonInterface
{
    /// <summary>
    /// The deploy bucket and one development bucket per developer.
    /// </summary>
    public enum BucketEnum
    {
        Deploy,
        Aaron,
        Bryant,
        Joe,
        Kevin
    }
}
