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

            StartCoroutine(DestoryParticlesWhenDone(p));
        }
    }

    public ParticleSystem Spawn()
    {
        ParticleSystem prefab = null;

        if (ParticlesPrefab != null)
        {
            prefab = Instantiate(ParticlesPrefab);
            prefab.transform.SetParent(transform, false);
            prefab.Play();
        }

        return prefab;
    }

    /// <summary>
    /// IsAlive(true) includes child systems, so the object goes only after all particles are gone.
    /// </summary>
    IEnumerator DestoryParticlesWhenDone(ParticleSystem p)
    {
        if (p == null) yield break;

        while (p.IsAlive(true))
        {
            yield return null;
        }

        Destroy(p.gameObject);
    }
}
