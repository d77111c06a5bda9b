/*
 * Singleton animator wrapper whose Engaged bool shows or hides a letterbox. Its accessor moves the
 * instance to (10000, 10000, 0) on every access.
 */
using UnityEngine;
using UnityEngine.UI;
using VelveZo.Core;

[RequireComponent(typeof(Animator))]
public class Letterbox : SingletonBehaviour {
    private static Letterbox _main = null;

    public static Letterbox main
    {
        get
        {
            getMain<Letterbox>(ref _main, false, false, false);
            _main.transform.position = new Vector3(10000.0f, 10000.0f, 0.0f);
            return _main;
        }
    }

    public void Enable(bool enable)
    {
        GetComponent<Animator>().SetBool("Engaged", enable);
	}

    public bool isEnabled {
        get {
            // Reads the animator parameter, so it reflects the last request rather than whether
            // the animation has finished.
            return GetComponent<Animator>().GetBool("Engaged");
        }
    }
}
