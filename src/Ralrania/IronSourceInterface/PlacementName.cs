/*
 * Video placements, by name, used with the IronSource interface.
 */
namespace Ralrania.IronSourceInterface
{
    public enum PlacementName
    {
        DefaultRewardedVideo,
        OpenAppVideo,
        StoreVideo
    }
}
