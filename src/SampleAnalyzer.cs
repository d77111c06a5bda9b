using UnityEngine;

/// <summary>
/// Reads the level of an AudioSource's output: the peak of its last samples, 0 when silent.
/// </summary>
public class SampleAnalyzer : MonoBehaviour {
    [SerializeField]
    private AudioSource _source = null;
    [SerializeField]
    private int _sampleCount = 256;

    private float[] _samples;

    void Awake() {
        if (_source == null) {
            _source = GetComponentInParent<AudioSource>();
        }
        _samples = new float[_sampleCount];
    }

    public float GetCurrentMagnitude()
    {
        if (_source == null) {
            return 0f;
        }

        _source.GetOutputData(_samples, 0);

        float peak = 0f;
        for (int i = 0; i < _samples.Length; i++) {
            peak = Mathf.Max(peak, Mathf.Abs(_samples[i]));
        }
        return peak;
    }
}
