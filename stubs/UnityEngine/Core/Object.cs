// Stand-in for Unity's Object (UnityEngine): identity, destroyed-equals-null, Instantiate, Destroy and the Find functions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        internal static readonly Dictionary<int, WeakReference<Object>> Registry = new Dictionary<int, WeakReference<Object>>();

        internal int _id;
        internal bool _destroyed;
        string _name = "";

        public Object() { Register(); }

        void Register() { _id = ++_nextId; Registry[_id] = new WeakReference<Object>(this); }

        public virtual string name { get => _name; set => _name = value; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => _id;

        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override int GetHashCode() => _id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        internal static Object FindById(int id)
        {
            if (Registry.TryGetValue(id, out var w) && w.TryGetTarget(out var o) && !o._destroyed) return o;
            return null;
        }

        internal static IEnumerable<Object> AllLive()
        {
            foreach (var w in Registry.Values.ToArray())
                if (w.TryGetTarget(out var o) && !o._destroyed) yield return o;
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (obj is Transform tr) { Debug.LogError("Can't destroy Transform component of '" + tr.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead."); return; }
            Engine.PendingDestroys.Add((obj, Time.time + t));
        }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        /// <summary>
        /// The allowDestroyingAssets flag is ignored here, since both overloads make the same call.
        /// Unity refuses to destroy an asset through DestroyImmediate unless this flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.SetSceneRecursive(Engine.DontDestroyScene);
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Find(type, false).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Find(typeof(T), false).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => Find(type, false).ToArray();

        internal static IEnumerable<Object> Find(Type type, bool includeInactive)
        {
            if (type == typeof(GameObject))
            {
                foreach (var go in Engine.Objects.ToArray())
                    if (!go._destroyed && go._scene != null && (includeInactive || go.activeInHierarchy)) yield return go;
            }
            else if (typeof(Component).IsAssignableFrom(type) || type.IsInterface)
            {
                foreach (var go in Engine.Objects.ToArray())
                {
                    if (go._destroyed || go._scene == null || !(includeInactive || go.activeInHierarchy)) continue;
                    foreach (var c in go._components.ToArray())
                        if (!c._destroyed && type.IsInstanceOfType(c)) yield return c;
                }
            }
            if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
                foreach (var o in AllLive())
                    if (!(o is GameObject) && !(o is Component) && type.IsInstanceOfType(o)) yield return o;
        }

        // ---- Instantiate ----
        public static Object Instantiate(Object original) => Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Clone(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, false, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, false, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, false, position, rotation);

        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo != null) return CloneTree(srcGo, original, parent, worldStays, pos, rot);
            if (original is ScriptableObject so)
            {
                var copy = ScriptableObject.CreateRaw(so.GetType());
                Serial.CopyObject(so, copy, null);
                copy.name = so.name + "(Clone)";
                ScriptableObject.Init(copy);
                return copy;
            }
            var clone = (Object)original.MemberwiseClone();
            clone.Register();
            clone.name = original.name + "(Clone)";
            return clone;
        }

        static Object CloneTree(GameObject src, Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var root = CopySkeleton(src, map, pairs);
            foreach (var (s, d) in pairs) Serial.CopyObject(s, d, map);
            root.name = src.name + "(Clone)";
            var t = root.transform;
            if (parent != null)
            {
                t.Link(parent);
                root.SetSceneRecursive(parent.gameObject._scene);
                if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
                else if (worldStays) { t.position = src.transform.position; t.rotation = src.transform.rotation; }
            }
            else
            {
                root.SetSceneRecursive(Engine.CreationScene);
                t.localPosition = pos ?? src.transform.position;
                t.localRotation = rot ?? src.transform.rotation;
            }
            if (root.activeInHierarchy) Engine.Activate(root);
            return map[original];
        }

        static GameObject CopySkeleton(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, null, false) { tag = src.tag, layer = src.layer, hideFlags = src.hideFlags };
            go._activeSelf = src._activeSelf;
            map[src] = go;
            foreach (var c in src._components)
            {
                if (c._destroyed) continue;
                if (c is Transform st)
                {
                    var dt = st is RectTransform ? go.ReplaceTransform(new RectTransform()) : go.transform;
                    dt.CopyPose(st);
                    map[st] = dt;
                    continue;
                }
                var dc = (Component)Activator.CreateInstance(c.GetType(), true);
                dc._go = go;
                if (c is Behaviour sb) ((Behaviour)dc)._enabled = sb._enabled;
                go._components.Add(dc);
                map[c] = dc;
                pairs.Add((c, dc));
            }
            foreach (var child in src.transform._children.ToArray())
                CopySkeleton(child.gameObject, map, pairs).transform.Link(go.transform);
            return go;
        }
    }
}
