// Stand-in for the iTween tweening script (global namespace): MoveTo, ScaleBy and RotateBy as a per-frame component on the object.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeInCubic, easeInSine, easeOutCubic, easeOutQuint, easeOutExpo }

    string _type;
    Hashtable _args;
    float _time, _delay, _percent;
    EaseType _ease;
    bool _isLocal, _running, _done;
    Vector3 _from, _to;

    /// <summary>Moves to "position" (local with "islocal") over "time" seconds after "delay", eased by "easetype".</summary>
    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, "move", args);

    /// <summary>Multiplies the local scale by "amount".</summary>
    public static void ScaleBy(GameObject target, Hashtable args) => Launch(target, "scale", args);

    /// <summary>Rotates by "amount" whole turns per axis (local euler angles with "islocal").</summary>
    public static void RotateBy(GameObject target, Hashtable args) => Launch(target, "rotate", args);

    static void Launch(GameObject target, string type, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        tween._type = type;
        tween._args = args;
        tween._time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween._delay = args.Contains("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        tween._ease = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
        tween._isLocal = args.Contains("islocal") && (bool)args["islocal"];
    }

    void Update()
    {
        if (_done || _args == null) return;
        if (!_running)
        {
            _delay -= Time.deltaTime;
            if (_delay > 0f) return;
            Begin();
        }
        _percent = _time <= 0f ? 1f : Math.Min(1f, _percent + Time.deltaTime / _time);
        Apply(Vector3.LerpUnclamped(_from, _to, Eased(_percent)));
        if (_percent >= 1f) Stop();
    }

    // Takes the start values when the delay is over; a newer tween of the same kind on the object replaces a running one.
    void Begin()
    {
        _running = true;
        foreach (var other in GetComponents<iTween>())
            if (other != this && other._running && !other._done && other._type == _type) other.Stop();
        Vector3 amount = _args.Contains("amount") ? (Vector3)_args["amount"] : Vector3.zero;
        switch (_type)
        {
            case "move":
                _from = _isLocal ? transform.localPosition : transform.position;
                _to = (Vector3)_args["position"];
                break;
            case "scale":
                _from = transform.localScale;
                _to = new Vector3(_from.x * amount.x, _from.y * amount.y, _from.z * amount.z);
                break;
            default:
                _from = _isLocal ? transform.localEulerAngles : transform.eulerAngles;
                _to = _from + amount * 360f;
                break;
        }
    }

    void Apply(Vector3 v)
    {
        switch (_type)
        {
            case "move": if (_isLocal) transform.localPosition = v; else transform.position = v; break;
            case "scale": transform.localScale = v; break;
            default: if (_isLocal) transform.localEulerAngles = v; else transform.eulerAngles = v; break;
        }
    }

    void Stop()
    {
        _done = true;
        Destroy(this);
    }

    float Eased(float t)
    {
        switch (_ease)
        {
            case EaseType.easeInCubic: return t * t * t;
            case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case EaseType.easeOutCubic: t -= 1f; return t * t * t + 1f;
            case EaseType.easeOutQuint: t -= 1f; return t * t * t * t * t + 1f;
            default: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
        }
    }
}
