/*
 * Drives the animator's MouthOpen value from the sampled sound magnitude, easing it each frame.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(SampleAnalyzer))]
public class TalkingMouth : MonoBehaviour {
    public float closedPercent = 0.1f;
    public float openPercent = 0.5f;
    public float debug = 0.0f;

    private float _curT;

    private Animator _anim;
    private SampleAnalyzer _analyzer;

    // Use this for initialization
    void Awake() {
        _curT = closedPercent;

        _anim = GetComponent<Animator>();
        _analyzer = GetComponent<SampleAnalyzer>();
    }

    // Update is called once per frame
    void Update()
    {
        float outputMax = _analyzer.GetCurrentMagnitude();

        // Magnitude 0 maps to closedPercent and 1 maps to openPercent, so with the defaults a
        // magnitude of 0.5 gives 0.3.
        float targetT = Mathf.Lerp(closedPercent, openPercent, outputMax);

        // A positive debug value replaces the sound. A blend factor of deltaTime times 10 closes
        // about a sixth of the gap per frame at 60 fps.
        if (debug > 0)
        {
            _curT = Mathf.Lerp(_curT, debug, Time.deltaTime*10.0f);
        }
        else
        {
            _curT = Mathf.Lerp(_curT, targetT, Time.deltaTime*10.0f);
        }

        _anim.SetFloat("MouthOpen", _curT);
    }
}
