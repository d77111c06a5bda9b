/*
 * Spawns a copy of the particle prefab under this object at start and destroys it once it and its
 * child systems have finished.
 */
using System.Collections;
using UnityEngine;

public class SpawnParticles : MonoBehaviour
{
    public ParticleSystem ParticlesPrefab;

    void Start()
    {
        if (ParticlesPrefab != null)
        {
            ParticleSystem p = Spawn();

            StartCoroutine(DestroyParticlesWhenDone(p));
        }
    }

    public ParticleSystem Spawn()
    {
        ParticleSystem particles = null;

        if (ParticlesPrefab != null)
        {
            particles = Instantiate(ParticlesPrefab);
            // Passing false keeps the prefab's local transform, so it is placed relative to this
            // object.
            particles.transform.SetParent(transform, false);
            particles.Play();
        }

        return particles;
    }

    IEnumerator DestroyParticlesWhenDone(ParticleSystem p)
    {
        if (p == null) yield break;

        while (p.IsAlive(true))
        {
            yield return null;
        }

        Destroy(p.gameObject);
    }
}
