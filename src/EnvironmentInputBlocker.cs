/*
 * Switches a UI Graphic on and off as a raycast target; while blocking, it catches pointer events
 * meant for what lies behind it. One enabled instance is tracked for static access. It is reset to
 * unblocked each time it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Graphic))]
public class EnvironmentInputBlocker : MonoBehaviour
{
    Graphic _graphic;

    static EnvironmentInputBlocker _instance = null;
    public static EnvironmentInputBlocker Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = FindObjectOfType<EnvironmentInputBlocker>();
            }

            return _instance;
        }
    }

    public bool BlockInput
    {
        get { return _graphic.raycastTarget; }
        set
        {
            _graphic.raycastTarget = value;
        }
    }

    void OnEnable()
    {
        _graphic = GetComponent<Graphic>();

        if (_instance == null)
        {
            _instance = this;
        }

        BlockInput = false;
    }

    void OnDisable()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
