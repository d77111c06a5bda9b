/*
 * Loads the episode list from an asset bundle at startup and again on each hard or soft reload,
 * then hands it to callers. Each request made before the list arrives starts its own coroutine.
 * That coroutine polls every frame and fires its callback once the list is set, or shows a
 * connection error after 30 seconds. A reload keeps serving the earlier list until the new one
 * replaces it.
 */
using System.Collections;
using System.Collections.Generic;
using VelveZo.AssetBundleManagement;
using VelveZo.Core;
using UnityEngine;

public class MainEpisodeList : MonoBehaviour
{
    public AssetBundleObject EpisodeListBundle;

    private static MainEpisodeList _instance;
    public static MainEpisodeList Instance
    {
        get
        {
            if (_instance == null)
            {
                // Found lazily in the scene; it stays null if none exists. OnDestroy clears it, so
                // a later lookup searches again.
                _instance = FindObjectOfType<MainEpisodeList>();
            }
            return _instance;
        }
    }

    public static void Request(System.Action<RalraniaEpisodeList> callback)
    {
        Instance.RequestEpisodeList(callback);
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
        RalraniaGameReloader.OnHardReload -= RequestEpisodeList;
        RalraniaGameReloader.OnSoftReload -= RequestEpisodeList;
    }

    private void Start()
    {
        RequestEpisodeList();
        RalraniaGameReloader.OnHardReload += RequestEpisodeList;
        RalraniaGameReloader.OnSoftReload += RequestEpisodeList;
    }

    private void RequestEpisodeList()
    {
        EpisodeListBundle.RequestObject(OnEpisodeListDownloaded);
    }

    public void RequestEpisodeList(System.Action<RalraniaEpisodeList> callback)
    {
        if (_episodeList != null)
        {
            ActionHelper.FireAction(callback, _episodeList);
        }
        else
        {
            StartCoroutine(CallEpisodeListCallbackWhenReady(callback));
        }
    }

    RalraniaEpisodeList _episodeList;
    void OnEpisodeListDownloaded(Object o)
    {
        // A null result shows the connection error and requests again, with no limit on retries.
        if (o == null)
        {
            ConnectionError.Show();
            EpisodeListBundle.RequestObject(OnEpisodeListDownloaded);
            return;
        }
        var episodeList = o as RalraniaEpisodeList;
        if (episodeList)
        {
            _episodeList = episodeList;
        }
        else
        {
            // _episodeList keeps its old value, so waiting callers go on polling until a valid
            // list arrives or their timeout runs out.
            Debug.LogErrorFormat("Object loaded from bundle is not a RalraniaEpisodeList: {0}", o);
        }
    }

    IEnumerator CallEpisodeListCallbackWhenReady(System.Action<RalraniaEpisodeList> callback)
    {
        float timeout = 30f;
        while (_episodeList == null)
        {
            timeout -= Time.deltaTime;
            if (timeout < 0)
            {
                ConnectionError.Show("Episode list download timeout.");
                yield break;
            }
            yield return null;
        }
        ActionHelper.FireAction(callback, _episodeList);
    }
}
