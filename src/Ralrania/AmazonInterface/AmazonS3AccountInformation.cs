/*
 * Serializable, inspector-configured account settings for AWS: an S3 bucket and region, a Cognito
 * identity pool and region, and an asset bundle bucket. The getters convert the stored enums
 * through AmazonEnumExtensions on every access, so bucket names, endpoints and URLs are computed
 * each time instead of stored. The S3 class also holds a continent code set at runtime. That code
 * affects only the Deploy bucket name, and only when automatic region detection is requested.
 */
using System;
using UnityEngine;
using Amazon;

namespace Ralrania.AmazonInterface
{
    [Serializable]
    public class AmazonS3AccountInformation
    {
        [SerializeField]
        private BucketEnum _bucketName;
        [SerializeField]
        private RegionEndpointEnum _regionEndpoint;

        /// <summary>
        /// This field is not serialized, so it stays null until code assigns continentCode. A null
        /// or unknown code falls to the default USWest1 endpoint.
        /// </summary>
        private string _continentCode;
 
        /// <summary>
        /// The continent code used to select a closer S3 bucket when automatic region detection is used.
        /// </summary>
        public string continentCode
        {
            protected get { return _continentCode; }
            set { _continentCode = value; }
        }

        public RegionEndpoint GetRegionEndpointFromContinent()
        {
            // Continents without a listed region of their own are mapped to another one: AF goes
            // to EUWest1 and AN to USWest1.
            switch (continentCode) 
            {
                case "NA":
                    return RegionEndpoint.USWest1;
                case "SA":
                    return RegionEndpoint.SAEast1;
                case "AF":
                    return RegionEndpoint.EUWest1;
                case "AS":
                    return RegionEndpoint.APNortheast1;
                case "AN":
                    return RegionEndpoint.USWest1;
                case "EU":
                    return RegionEndpoint.EUWest1;
                case "OC":
                    return RegionEndpoint.APSoutheast2;
                default:
                    return RegionEndpoint.USWest1;
            }
        }

        public string bucketName { 
            // ToBucketName is called without detection, so Deploy resolves to the us-west-1 bucket
            // here.
            get { return _bucketName.ToBucketName(); }
        }

        /// <summary>
        /// The bucket name for the region selected from the continent code.
        /// </summary>
        public string GetBucketNameUsingAutomaticRegionDetection()
        {
            return _bucketName.ToBucketName(true, this);
        }

        public RegionEndpoint regionEndpoint { 
            get { return _regionEndpoint.ToRegionEndpoint(); }
        }

        public string uniqueVersionExtension {
            get { 
                return _bucketName.GetVersionExtension ();
            }
        }

        public BucketEnum bucketEnum
        {
            get { return _bucketName; }
        }
    }

    [Serializable]
    public class AmazonCognitoAccountInformation
    {
        [SerializeField]
        private string _identityPoolId;
        [SerializeField]
        private RegionEndpointEnum _regionEndpoint;

        public string identityPoolId
        {
            get { return _identityPoolId; }
        }
        
        public RegionEndpoint regionEndpoint { 
            get { return _regionEndpoint.ToRegionEndpoint(); }
        }
    }

    [Serializable]
    public class AmazonAssetBundleUrlInformation
    {
        [SerializeField]
        private BucketEnum _bucketName;

        /// <summary>
        /// The version extension of the bucket.
        /// </summary>
        public string uniqueVersionExtension
        {
            get
            {
                return _bucketName.GetVersionExtension();
            }
        }

        public string bucketUrl
        {
            get
            {
                // The URL uses the us-west-1 host whatever the bucket's region, unless S3_ROOT_URL
                // overrides the root.
                return _bucketName.ToUrl("us-west-1");
            }
        }
    }
}
