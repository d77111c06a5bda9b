/*
 * Holds a scene reference and two texture references from asset bundles. On request, it loads the
 * scene through the current game instance, or loads a texture and hands it back.
 */
using UnityEngine;
using System;
using VelveZo.Core;
using VelveZo.AssetBundleManagement;

public class RequestSceneLoad : NSBehaviour
{
    [SerializeField]
    private AssetBundleScene _scene;

    [SerializeField]
    private AssetBundleObject _thumbnail;

    [SerializeField]
    private AssetBundleObject _header;

    /// <summary>
    /// Both RequestThumbnail and RequestHeader hand their texture to their callback and to this
    /// event.
    /// </summary>
    public Action<Texture2D> OnThumbnailLoaded = (Texture2D _) => { };

    public void Request()
    {
        RalraniaGameInstance.current.LoadScene(_scene, null);
    }

    public void RequestThumbnail(Action<Texture2D> loadedCallback)
    {
        _thumbnail.RequestObject(
            (obj) =>
        {
            TextureAssetLoaded(obj, loadedCallback);
                }, null);
    }

    public void RequestHeader(Action<Texture2D> loadedCallback)
    {
        _header.RequestObject(
            (obj) =>
            {
                TextureAssetLoaded(obj, loadedCallback);
            }, null);
    }

    /// <summary>
    /// Only a Texture2D result is delivered. For any other object, no callback or event runs, and
    /// an error naming the object is logged.
    /// </summary>
    private void TextureAssetLoaded(UnityEngine.Object obj, Action<Texture2D> loadedCallback)
    {

        // The as cast yields null for objects that are not textures, and Unity's bool conversion
        // then treats that null as false.
        Texture2D texture = obj as Texture2D;
        if (texture)
        {
            loadedCallback.FireAction(texture);
            OnThumbnailLoaded(texture);
        }
        else
        {
            Debug.LogError(string.Format("Bundled chapter thumbnail is not a valid texture. {0}", obj.name));
        }
    }
}
