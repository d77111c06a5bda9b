/*
 * Logs chosen Unity lifecycle callbacks of its object, each switched on by its own inspector flag,
 * to trace the order of activation and destruction.
 */
using UnityEngine;

public class DebugLogging : MonoBehaviour
{
    /// <summary>
    /// With ShowFullPath, each ancestor's name is prefixed and joined by dots, so a Button under
    /// Panel under Root yields Root.Panel.Button; otherwise it is just the object's name.
    /// </summary>
    string displayName
    {
        get
        {
            if (!ShowFullPath)
                return name;
            else
            {
                string path = name;
                Transform parent = transform.parent;
                while (parent != null)
                {
                    path = parent.name + "." + path;
                    parent = parent.parent;
                }
                return path;
            }
        }
    }

    public bool ShowFullPath;

    [Space]
    public bool LogOnEnable;
    public bool LogStart;
    public bool LogAwake;
    public bool LogUpdate;
    public bool LogOnDisable;
    public bool LogOnDestroy;

    void OnEnable()
    {
        if (LogOnEnable)
            Debug.Log(string.Format("{0} OnEnable()", displayName));
    }

    void Awake()
    {
        if (LogAwake)
            Debug.Log(string.Format("{0} Awake()", displayName));
    }

    void Start()
    {
        if (LogStart)
            Debug.Log(string.Format("{0} Start()", displayName));
    }

    /// <summary>
    /// When enabled, this logs once on every frame.
    /// </summary>
    void Update()
    {
        if (LogUpdate)
            Debug.Log(string.Format("{0} Update()", displayName));
    }

    void OnDisable()
    {
        if (LogOnDisable)
            Debug.Log(string.Format("{0} OnDisable()", displayName));
    }

    void OnDestroy()
    {
        if (LogOnDestroy)
            Debug.Log(string.Format("{0} OnDestroy()", displayName));
    }
}
