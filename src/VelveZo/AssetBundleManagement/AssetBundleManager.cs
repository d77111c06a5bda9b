using System;
using System.Collections;
using UnityEngine;
using VelveZo.Core;

namespace VelveZo.AssetBundleManagement
{
    /// <summary>
    /// Downloads asset bundles from the bucket of the manifest singleton.
    /// </summary>
    public static class AssetBundleManager
    {
        public static event Action<string> OnDownloadError;

        /// <summary>
        /// Calls back on a later frame with the loaded bundle, which the caller unloads when done, or
        /// with null when it could not be had.
        /// </summary>
        public static void LoadAssetBundle(string assetBundleName, Action<AssetBundle> onLoaded, Action<float> onProgress)
        {
            AsyncHelper.StartCoroutine(_LoadAssetBundle(assetBundleName, onLoaded, onProgress));
        }

        private static IEnumerator _LoadAssetBundle(string assetBundleName, Action<AssetBundle> onLoaded, Action<float> onProgress)
        {
            AssetBundleManifestSingleton manifestSingleton = AssetBundleManifestSingleton.instance;
            do
            {
                yield return null;
            } while (manifestSingleton.manifest == null && manifestSingleton.manifestError == null);

            // The manifest singleton has already reported its own failure.
            if (manifestSingleton.manifest == null)
            {
                onLoaded(null);
                yield break;
            }

            if (Array.IndexOf(manifestSingleton.manifest.GetAllAssetBundles(), assetBundleName) < 0)
            {
                DownloadError(string.Format("Asset bundle {0} is not in the manifest.", assetBundleName));
                onLoaded(null);
                yield break;
            }

            WWW request = new WWW(manifestSingleton.bucketUrl + assetBundleName);
            while (!request.isDone)
            {
                ActionHelper.FireAction(onProgress, request.progress);
                yield return null;
            }

            AssetBundle bundle = request.error == null ? request.assetBundle : null;
            if (bundle == null)
            {
                DownloadError(string.Format("Could not download asset bundle {0}: {1}", assetBundleName, request.error ?? "not a bundle"));
            }
            onLoaded(bundle);
        }

        private static void DownloadError(string error)
        {
            Debug.LogError(error);
            if (OnDownloadError != null)
            {
                OnDownloadError(error);
            }
        }
    }
}
