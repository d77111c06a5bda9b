/*
 * Catches taps that land on its collider. A real tap plays a particle burst at the hit point and
 * hides every environment action, while a drag only hides them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Collider2D))]
public class InvalidTapCatcher : MonoBehaviour, IPointerClickHandler, IDragHandler
{
    public float ParticleZDepth;
    public ParticleSystem ParticlePrefab;
    /// <summary>
    /// Cleared by a drag, so the click that ends a drag spawns no particles; it is reset after
    /// every click.
    /// </summary>
    bool _isATap = true;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (_isATap)
        {
            Vector3 position = eventData.pointerCurrentRaycast.worldPosition;
            // The depth is forced to ParticleZDepth, keeping the burst at a fixed z whatever the
            // hit depth.
            position.z = ParticleZDepth;
            ParticleSystem p = Instantiate(ParticlePrefab);
            p.transform.position = position;
            p.Play();
            StartCoroutine(DestroyParticlesWhenFinished(p));
            EnvironmentAction.HideAll();
        }
        _isATap = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        _isATap = false;
        EnvironmentAction.HideAll();
    }

    /// <summary>
    /// Polls each frame until the system and its particles are done, then destroys the spawned
    /// instance.
    /// </summary>
    IEnumerator DestroyParticlesWhenFinished(ParticleSystem p)
    {
        while(p.IsAlive())
        {
            yield return null;
        }
        Destroy(p.gameObject);
    }
}
