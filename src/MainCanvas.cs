/*
 * Singleton canvas that parks itself at (10000, 10000, 0) and spawns UI prefabs as its children.
 * Awake claims the static slot so later lookups return this instance, and Create forces the lookup
 * to run. Screen size comes from the CanvasScaler's reference resolution, not from the real
 * display.
 */
using UnityEngine;
using UnityEngine.UI;
using VelveZo.Core;

[RequireComponent(typeof(Canvas))]
public class MainCanvas : SingletonBehaviour {
    private static MainCanvas _main = null;

    public static MainCanvas main
    {
        get
        {
            return getMain<MainCanvas>(ref _main);
        }
    }

    void Awake()
    {
        _main = this;
        transform.position = new Vector3(10000.0f, 10000.0f, 0.0f);
    }

    public static void Create() {
        _main = main;
    }

    public Vector2 screenSize {
        get {
            return GetComponent<CanvasScaler>().referenceResolution;
        }
    }

    /// <summary>
    /// GameObject and Component prefabs are parented to the canvas without keeping world position,
    /// so pos and rot end up relative to the canvas. Other objects are instantiated without a
    /// parent, and a null prefab returns null.
    /// </summary>
    public Object InstantiateUI(Object prefab, Vector3 pos, Quaternion rot) {
        Object obj = null;
        if(prefab == null) {
            return null;
        }
        if(prefab is GameObject) {
            obj = Object.Instantiate(prefab, pos, rot);
            (obj as GameObject).transform.SetParent(transform, false);
        } else if(typeof(Component).IsAssignableFrom(prefab.GetType())) {
            obj = Object.Instantiate(prefab, pos, rot);
            (obj as Component).transform.SetParent(transform, false);
        } else {
            obj = Object.Instantiate(prefab, pos, rot);
        }
        return obj;
    }

    /// <summary>
    /// Works the same as the overload above but takes no position, so the prefab's own transform
    /// values become local to the canvas.
    /// </summary>
    public Object InstantiateUI(Object prefab) {
        Object obj = null;
        if(prefab == null) {
            return null;
        }
        if(prefab is GameObject) {
            obj = Object.Instantiate(prefab);
            (obj as GameObject).transform.SetParent(transform, false);
        } else if(typeof(Component).IsAssignableFrom(prefab.GetType())) {
            obj = Object.Instantiate(prefab);
            (obj as Component).transform.SetParent(transform, false);
        } else {
            obj = Object.Instantiate(prefab);
        }
        return obj;
    }
}
