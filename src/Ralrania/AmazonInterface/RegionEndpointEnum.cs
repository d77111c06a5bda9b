namespace Ralrania.AmazonInterface
{
    /// <summary>
    /// A serializable stand-in for Amazon.RegionEndpoint; ToRegionEndpoint converts it.
    /// </summary>
    public enum RegionEndpointEnum
    {
        APNortheast1,
        APNortheast2,
        APSouth1,
        APSoutheast1,
        APSoutheast2,
        CACentral1,
        CNNorth1,
        EUCentral1,
        EUWest1,
        EUWest2,
        SAEast1,
        USEast1,
        USEast2,
        USGovCloudWest1,
        USWest1,
        USWest2
    }
}
