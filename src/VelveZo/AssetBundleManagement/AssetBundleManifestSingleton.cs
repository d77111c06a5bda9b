using System;
using System.Collections;
using UnityEngine;
using Amazon;
using Ralrania.AmazonInterface;
using VelveZo.Core;

namespace VelveZo.AssetBundleManagement
{
    /// <summary>
    /// Where the bundles live, the S3 bucket named by the account information, and which bundles it
    /// holds, read from the manifest bundle at the bucket's root.
    /// </summary>
    public class AssetBundleManifestSingleton : Singleton<AssetBundleManifestSingleton>
    {
        private const string MANIFEST_BUNDLE_NAME = "AssetBundles";

        public event Action<string> OnBundleManifestError;

        private string _bucketUrl;
        private AssetBundleManifest _manifest;
        private string _manifestError;

        public string bucketUrl { get { return _bucketUrl; } }
        /// <summary>
        /// Null until the manifest has loaded.
        /// </summary>
        public AssetBundleManifest manifest { get { return _manifest; } }
        /// <summary>
        /// Set when the manifest could not be loaded.
        /// </summary>
        public string manifestError { get { return _manifestError; } }

        /// <summary>
        /// Points at the bucket and loads its manifest again; called on every start and reload.
        /// </summary>
        public void Initialize(AmazonS3AccountInformation s3AccountInformation, AmazonCognitoAccountInformation cognitoAccountInformation, bool useAutomaticRegionDetection)
        {
            RegionEndpoint region = useAutomaticRegionDetection ? s3AccountInformation.GetRegionEndpointFromContinent() : s3AccountInformation.regionEndpoint;

            _bucketUrl = s3AccountInformation.bucketEnum.ToUrl(region.SystemName);
            _manifest = null;
            _manifestError = null;
            AsyncHelper.StartCoroutine(LoadManifest(_bucketUrl));
        }

        private IEnumerator LoadManifest(string url)
        {
            WWW request = new WWW(url + MANIFEST_BUNDLE_NAME);
            yield return request;

            // A later Initialize has moved on to another bucket.
            if (url != _bucketUrl)
            {
                yield break;
            }

            AssetBundle bundle = request.error == null ? request.assetBundle : null;
            if (bundle != null)
            {
                _manifest = bundle.LoadAsset("AssetBundleManifest") as AssetBundleManifest;
                bundle.Unload(false);
            }

            if (_manifest == null)
            {
                _manifestError = string.Format("Could not load the asset bundle manifest from {0}: {1}", url, request.error ?? "no manifest in it");
                Debug.LogError(_manifestError);
                if (OnBundleManifestError != null)
                {
                    OnBundleManifestError(_manifestError);
                }
            }
        }
    }
}
