/*
 * Extension methods turn the serialized BucketEnum and RegionEndpointEnum values into AWS SDK
 * region objects, S3 bucket names, bucket URLs and version suffixes. ToUrl builds on ToBucketName.
 * The Deploy bucket name can depend on the continent-based region choice in
 * AmazonS3AccountInformation. Every switch logs an error and returns null for a value it has no
 * case for, so callers get null instead of an exception.
 */
using UnityEngine;
using Amazon;

namespace Ralrania.AmazonInterface
{
    public static class AmazonEnumExtensions
    {
        /// <summary>
        /// Converts a RegionEndpointEnum to a Amazon.RegionEndpoint object.
        /// </summary>
        public static Amazon.RegionEndpoint ToRegionEndpoint(this RegionEndpointEnum ree)
        {
            // Each listed enum member maps one-to-one to the SDK endpoint of the same name.
            switch (ree)
            {
                case RegionEndpointEnum.APNortheast1:
                    return RegionEndpoint.APNortheast1;
                case RegionEndpointEnum.APNortheast2:
                    return RegionEndpoint.APNortheast2;
                case RegionEndpointEnum.APSouth1:
                    return RegionEndpoint.APSouth1;
                case RegionEndpointEnum.APSoutheast1:
                    return RegionEndpoint.APSoutheast1;
                case RegionEndpointEnum.APSoutheast2:
                    return RegionEndpoint.APSoutheast2;
                case RegionEndpointEnum.CACentral1:
                    return RegionEndpoint.CACentral1;
                case RegionEndpointEnum.CNNorth1:
                    return RegionEndpoint.CNNorth1;
                case RegionEndpointEnum.EUCentral1:
                    return RegionEndpoint.EUCentral1;
                case RegionEndpointEnum.EUWest1:
                    return RegionEndpoint.EUWest1;
                case RegionEndpointEnum.EUWest2:
                    return RegionEndpoint.EUWest2;
                case RegionEndpointEnum.SAEast1:
                    return RegionEndpoint.SAEast1;
                case RegionEndpointEnum.USEast1:
                    return RegionEndpoint.USEast1;
                case RegionEndpointEnum.USEast2:
                    return RegionEndpoint.USEast2;
                case RegionEndpointEnum.USGovCloudWest1:
                    return RegionEndpoint.USGovCloudWest1;
                case RegionEndpointEnum.USWest1:
                    return RegionEndpoint.USWest1;
                case RegionEndpointEnum.USWest2:
                    return RegionEndpoint.USWest2;
                // Unlisted values return null, so a caller reading SystemName or handing the
                // result to an SDK client gets null here.
                default:
                    Debug.LogError(string.Format("Unknown region endpoint {0}", ree));
                    return null;
            }
        }

        /// <summary>
        /// Converts a BucketEnum to a string for the Bucket name. 
        /// </summary>
        public static string ToBucketName(this BucketEnum be, bool useAutomaticRegionDetection = false, AmazonS3AccountInformation s3AccountInformation = null)
        {
            // The listed non-Deploy cases append a fixed .devN suffix to this root. Only Deploy
            // appends a region after regionConjunction.
            var root = "examplestudio.examplegame";
            var regionConjunction = ".deploy-";

            switch (be)
            {
                case BucketEnum.Aaron:
                    return root + ".dev1";

                case BucketEnum.Bryant:
                    return root + ".dev2";

                case BucketEnum.Deploy:
                    // Deploy chooses its region here. With detection on and account information
                    // given, the region comes from the continent code: continent "OC" gives
                    // APSoutheast2, so the name ends ".deploy-ap-southeast-2". Otherwise the
                    // region is fixed to us-west-1, and an error is logged first when detection
                    // was requested without account information.
                    if(useAutomaticRegionDetection)
                    {
                        if(s3AccountInformation != null)
                        {
                            return root + regionConjunction + s3AccountInformation.GetRegionEndpointFromContinent().SystemName;
                        }
                        else
                        {
                            Debug.LogError("Account information cannot be null if you want to use automatic region detection.");
                            return root + regionConjunction + "us-west-1";
                        }
                    }
                    else
                    {
                        return root + regionConjunction + "us-west-1";
                    }

                case BucketEnum.Joe:
                    return root + ".dev3";

                case BucketEnum.Kevin:
                    return root + ".dev4";

                default:
                    Debug.LogError(string.Format("Unknown bucket {0}", be));
                    return null;
            }
        }

        /// <summary>
        /// Converts a BucketEnum to the URL that represents it.
        /// </summary>
        /// <param name="be">A BucketEnum to retrieve the url for.</param>
        /// <param name="regionDisplayName">The special region name that the bucket resides in.</param>
        /// <param name="useAutomaticRegionDetection">Uses automatic region detection to route to the best bucket.</param>
        public static string ToUrl(this BucketEnum be, string regionDisplayName = "us-west-1", bool useAutomaticRegionDetection = false)
        {
            // The setting S3_ROOT_URL points the buckets elsewhere, e.g. at this machine.
            var root = string.Format(System.Environment.GetEnvironmentVariable("S3_ROOT_URL") ?? "https://s3-{0}.amazonaws.com/", regionDisplayName);
            // The root is a format string whose {0} is replaced by regionDisplayName, so an
            // S3_ROOT_URL value without {0} ignores the region. For Deploy with default arguments,
            // the result is the formatted root, then the bucket name ending ".deploy-us-west-1",
            // then a trailing slash.
            return root + be.ToBucketName(useAutomaticRegionDetection) + "/";
        }

        /// <summary>
        /// Uses a unique string extension with the version number when processing buckets across multiple S3 buckets.
        /// </summary>
        public static string GetVersionExtension(this BucketEnum be)
        {
            // Deploy returns an empty extension, each other listed bucket a single letter, and an
            // unknown value null. Appending this to a version string leaves the bare version for
            // Deploy.
            switch (be)
            {
                case BucketEnum.Aaron:
                    return "a";
                case BucketEnum.Bryant:
                    return "b";
                case BucketEnum.Deploy:
                    return string.Empty;
                case BucketEnum.Joe:
                    return "j";
                case BucketEnum.Kevin:
                    return "k";
                default:
                    Debug.LogError(string.Format("Unknown bucket {0}", be));
                    return null;
            }
        }
    }
}
