using System;
using System.Collections;
using UnityEngine;
using VelveZo.Core;

namespace VelveZo.AssetBundleManagement
{
    /// <summary>
    /// An asset in an asset bundle, loaded on request.
    /// </summary>
    [Serializable]
    public class AssetBundleObject
    {
        [SerializeField]
        private string _assetBundleName;
        [SerializeField]
        private string _assetName;

        /// <summary>
        /// Calls back on a later frame with the asset, or with null when it could not be loaded.
        /// </summary>
        public void RequestObject(Action<UnityEngine.Object> onLoaded, Action<float> onProgress = null)
        {
            AssetBundleManager.LoadAssetBundle(_assetBundleName, (bundle) => {
                AsyncHelper.StartCoroutine(LoadAsset(bundle, onLoaded));
            }, onProgress);
        }

        private IEnumerator LoadAsset(AssetBundle bundle, Action<UnityEngine.Object> onLoaded)
        {
            UnityEngine.Object asset = null;
            if (bundle != null)
            {
                AssetBundleRequest request = bundle.LoadAssetAsync(_assetName);
                yield return request;
                asset = request.asset;
                bundle.Unload(false);

                if (asset == null)
                {
                    Debug.LogErrorFormat("Asset {0} is not in asset bundle {1}.", _assetName, _assetBundleName);
                }
            }
            onLoaded(asset);
        }
    }
}
