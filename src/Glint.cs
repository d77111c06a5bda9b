/*
 * Fires the animator's ShowGlint trigger at random intervals between MinDelayTime and
 * MaxDelayTime. InitialGlintDelay is added before the first glint and again after RestartTimer.
 */
using UnityEngine;

public class Glint : MonoBehaviour
{
    public float InitialGlintDelay;
    public float MinDelayTime;
    public float MaxDelayTime;

    private float _timer;
    private Animator _animator;

    float RandomDelayTime
    {
        get { return UnityEngine.Random.Range(MinDelayTime, MaxDelayTime); }
    }

    private void Start()
    {
        _animator = GetComponent<Animator>();
        // With InitialGlintDelay 2, MinDelayTime 3 and MaxDelayTime 5, the first glint comes 5 to
        // 7 seconds after Start.
        _timer = InitialGlintDelay + RandomDelayTime;
    }

    private void Update()
    {
        _timer -= Time.deltaTime;
        if(_timer < 0)
        {
            _animator.SetTrigger("ShowGlint");
            _timer = RandomDelayTime;
        }
    }

    public void RestartTimer()
    {
        _timer = InitialGlintDelay + RandomDelayTime;
    }
}
