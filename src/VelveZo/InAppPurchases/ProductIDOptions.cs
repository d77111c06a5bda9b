namespace VelveZo.InAppPurchases
{
    /// <summary>
    /// PlatformIndependent (also called Universal): one product ID on every store.
    /// PlatformDependent: an ID per store.
    /// </summary>
    public enum ProductIDOptions
    {
        PlatformIndependent,
        PlatformDependent,
        Universal = PlatformIndependent
    }
}
