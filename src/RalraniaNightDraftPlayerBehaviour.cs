using UnityEngine;
using VelveZo.JalriRix;
using VelveZo.NightDraft;

/// <summary>
/// A draft player placed by hand in a scene, outside the progress maps: Run plays its draft with
/// its director and scene objects.
/// </summary>
public class RalraniaNightDraftPlayerBehaviour : MonoBehaviour
{
    public NightDraft               draft;
    public NightDraftDirector       director;
    public SceneContext             objectContext       = new SceneContext();

    public void Run()
    {
        new RalraniaNightDraftPlayer(draft, director, OnEnd).Run(director != null ? objectContext.Overlay(director.localContext) : objectContext);
    }

    private void OnEnd(string endpoint)
    {
        Debug.Log("Draft player " + name + " ended with endpoint " + endpoint);
    }
}
