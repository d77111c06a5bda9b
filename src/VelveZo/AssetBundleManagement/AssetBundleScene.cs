using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using VelveZo.Core;

namespace VelveZo.AssetBundleManagement
{
    /// <summary>
    /// A scene in an asset bundle, loaded additively on request.
    /// </summary>
    [Serializable]
    public class AssetBundleScene
    {
        [SerializeField]
        private string _assetBundleName;
        [SerializeField]
        private string _assetName;

        public string AssetBundleName { get { return _assetBundleName; } }
        public string AssetName { get { return _assetName; } }

        /// <summary>
        /// onLoaded runs once the scene is loaded; it does not run when the bundle could not be had,
        /// which AssetBundleManager reports.
        /// </summary>
        public void RequestSceneLoad(Action onLoaded, Action<float> onProgress)
        {
            AssetBundleManager.LoadAssetBundle(_assetBundleName, (bundle) => {
                if (bundle != null)
                {
                    AsyncHelper.StartCoroutine(LoadScene(bundle, onLoaded, onProgress));
                }
            }, onProgress);
        }

        private IEnumerator LoadScene(AssetBundle bundle, Action onLoaded, Action<float> onProgress)
        {
            AsyncOperation operation = SceneManager.LoadSceneAsync(_assetName, LoadSceneMode.Additive);
            while (!operation.isDone)
            {
                ActionHelper.FireAction(onProgress, operation.progress);
                yield return null;
            }

            bundle.Unload(false);
            ActionHelper.FireAction(onLoaded);
        }
    }
}
