/*
 * Drives a shared color and an _Intensity shader value across the renderers, UI graphics and
 * lights under this object. Awake caches only the renderers and graphics whose material has
 * _Intensity, plus every light, then applies startingColor. Intensity reaches them through
 * SetIntensity, the intensity property or FadeIntensity; when constantUpdate is on, LateUpdate can
 * force a reapply.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic; 

public class GlowingObject : MonoBehaviour {
	/// <summary>
	/// -100 marks that no intensity has been set, so the first SetIntensity with any other value is
	/// not skipped by its equality check.
	/// </summary>
	private float _intensity = -100f;
	private Color _color = Color.white;

	public bool constantUpdate;
	public Color startingColor = Color.white;
    public float lightMultiplier = 1f;

	private float _internalIntensity = 1f;

    List <Renderer> _renderers = new List<Renderer>();
    List<UnityEngine.UI.Graphic> _uiGraphics = new List<UnityEngine.UI.Graphic>();
    List<Light> _lights = new List<Light>();
    
    public float intensity {
		get {
			// Until an intensity is set, reads as the internal starting value, not the -100 marker.
			return _intensity == -100f ? _internalIntensity : _intensity;
		}
		set {
			SetIntensity(value, false);
		}
	}
    public Color color {
		get {
			return _color;
		}
		set {
			SetColor(value);
		}
	}

	void Awake() {
		var renderers = GetComponentsInChildren<Renderer>();
        var lights = GetComponentsInChildren<Light>();
        var uiGraphs = GetComponentsInChildren<UnityEngine.UI.Graphic>();

        foreach (var renderer in renderers) {
            if (renderer.material.HasProperty("_Intensity")) {
                _renderers.Add(renderer);
            }
        }
        
        foreach (var graph in uiGraphs) {
            if (graph.material.HasProperty("_Intensity")) {
                _uiGraphics.Add(graph);
            }
        }
        
        foreach (var light in lights) {
            _lights.Add(light);
        }
		SetColor(startingColor);
	}

    public void FadeIntensity (float target, float time) {
        StartCoroutine(_FadeIntensity(target, time));
    }

    /// <summary>
    /// t runs from 0 to 1 at deltaTime / time per frame; for example, a time of 0.5 at 60 fps gives
    /// steps of 1/30, about 30 frames. A time near zero jumps straight to the target.
    /// </summary>
    private IEnumerator _FadeIntensity(float target, float time) {
        var t = 0f;
        var start = intensity;

        while (t< 1) {
            if (time > Mathf.Epsilon) {
                t = Mathf.MoveTowards(t, 1f, Time.deltaTime / time);
            }
            else {
                t = 1;
            }
            intensity = Mathf.Lerp(start, target, t);
            yield return null;
        }
    }

	void LateUpdate() {
		// After intensity changes, it reapplies the value once with force and records it in
		// _internalIntensity, so the same value is not pushed again next frame.
		if (constantUpdate && intensity != _internalIntensity) {
			_internalIntensity = _intensity;
			SetIntensity(_intensity, true);
		}

	}

	/// <summary>
	/// Lets a graphic outside the cached lists take on the current color and intensity.
	/// </summary>
	public void UpdateSprite(Graphic graphic) {
		graphic.color = _color;
		graphic.materialForRendering.SetFloat("_Intensity", intensity);
	}

	/// <summary>
	/// Inactive renderers and graphics are skipped and keep their old color, while lights are set
	/// regardless.
	/// </summary>
	void SetColor(Color col) {
		_color = col;
		for (int i=0;i < _renderers.Count;i++) {
			if (_renderers[i].gameObject.activeInHierarchy) {
				_renderers[i].material.color = col;
			}
		}
        for (int i = 0; i < _lights.Count; i++) {
            _lights[i].color = col;
        }
        for (int i = 0; i < _uiGraphics.Count; i++) {
            if (_uiGraphics[i].gameObject.activeInHierarchy) {
                _uiGraphics[i].color = col;
            }
        }
    }

	/// <summary>
	/// Unless forced, a repeated value returns early. Lights get intens times lightMultiplier; for
	/// example, 2 with a multiplier of 1.5 gives 3. Inactive renderers and graphics are skipped.
	/// </summary>
	public void SetIntensity(float intens, bool force) {
		if (_intensity == intens && !force) {
			return;
		}
		_intensity = intens;
        for (int i = 0; i < _renderers.Count; i++) {
            if (_renderers[i].gameObject.activeInHierarchy) {
                if (_renderers[i].material.HasProperty("_Intensity")) {
                    _renderers[i].material.SetFloat("_Intensity", intens);
                }
            }
        }
        for (int i=0;i < _lights.Count;i++) {
			_lights[i].intensity = intens*lightMultiplier;
		}
		for (int i=0;i < _uiGraphics.Count;i++) {
			if (_uiGraphics[i].gameObject.activeInHierarchy) {
				_uiGraphics[i].materialForRendering.SetFloat("_Intensity", intens);
			}
		}
	}

    /// <summary>
    /// Touches renderers only, not UI graphics or lights, and only those whose material has
    /// propName.
    /// </summary>
    public void SetProperty(string propName, float amt) {
        foreach (var r in _renderers) {
            if (r.material.HasProperty(propName)) {
                r.material.SetFloat(propName, amt);
            }
        }
    }
}
