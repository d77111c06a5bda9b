using System;
using UnityEngine.SceneManagement;
using VelveZo.Core;

/// <summary>
/// Restarts the game. A hard reload starts again from the first scene, whose GameManager builds a
/// new game controller; what outlives the reload listens to OnHardReload to refresh itself.
/// </summary>
public static class RalraniaGameReloader
{
    public static event Action OnHardReload;
    public static event Action OnSoftReload;

    public static void ReloadGame()
    {
        AsyncHelper.StopCoroutines();
        // Signs out as a restart would, so the new controller's PlayFabManager signs in again.
        PlayFab.PlayFabClientAPI.ForgetAllCredentials();
        SceneManager.LoadScene(0);

        if (OnHardReload != null)
        {
            OnHardReload();
        }
    }
}
