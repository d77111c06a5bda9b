/*
 * Scales the emission rate of every child ParticleSystem by a percentage of the rate each had in
 * Awake. The scaling happens either at once or faded over time by a coroutine, which the caller
 * must start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FadeParticle : MonoBehaviour {
    Dictionary<ParticleSystem, float> _particles = new Dictionary<ParticleSystem, float>();
    float _current = 1;

	void Awake () {
	    foreach (var p in GetComponentsInChildren<ParticleSystem>()) {
            _particles.Add(p, p.emission.rateOverTime.constant);
        }
	}

    public void SetEmission(float percent) {
        foreach (var p in _particles.Keys) {
            var emission = p.emission;
            emission.rateOverTime = _particles[p] * percent;
        }

    }

    /// <summary>
    /// _current remembers the last faded percentage so the next fade starts from it. A time of 0 or
    /// less skips the loop and sets the target at once.
    /// </summary>
    public IEnumerator FadeEmission(float targetPercent, float time) {
        var t = 0f;
        var start = _current;
        while (t < time) {
            t = Mathf.MoveTowards(t, time, Time.deltaTime);
            _current = Mathf.Lerp(start, targetPercent, t/time);
            SetEmission(_current);
            yield return null;
        }

        _current = targetPercent;
        SetEmission(_current);
    }
}
