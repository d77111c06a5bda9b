/*
 * The kinds of login the PlayFab interface tells apart, with Unknown as its own value.
 */
namespace Ralrania.PlayFabInterface
{
    public enum LoginType
    {
        Android,
        Custom,
        iOS,
        Unknown
    }
}
