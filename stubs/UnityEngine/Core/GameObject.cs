// Stand-in for Unity's GameObject (UnityEngine): components, active state, tag, scene membership, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal SceneData _scene;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Engine.CreationScene, true) { }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, SceneData scene, bool unused)
        {
            this.name = name;
            _scene = scene;
            _components.Add(new Transform { _go = this });
            Engine.Objects.Add(this);
        }

        public Transform transform => (Transform)_components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any tag string is accepted here, and any layer number. Unity instead raises an error for
        /// a tag that is not defined in the project, and for a layer outside 0 to 31.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool CompareTag(string t) => tag == t;
        public Scene scene => new Scene(transform.root.gameObject._scene);
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t._parent)
                    if (!t.gameObject._activeSelf) return false;
                return transform.root.gameObject._scene != null;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value || _destroyed) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            bool now = activeInHierarchy;
            if (was == now) return;
            if (now) Engine.Activate(this); else Engine.Deactivate(this);
        }

        internal void SetSceneRecursive(SceneData s)
        {
            _scene = s;
            foreach (var c in transform._children) c.gameObject.SetSceneRecursive(s);
        }

        internal Transform ReplaceTransform(Transform t)
        {
            var old = transform;
            t._go = this;
            t.CopyPose(old);
            t._parent = old._parent;
            t._children.AddRange(old._children);
            foreach (var c in t._children) c._parent = t;
            if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = t;
            _components[0] = t;
            old._destroyed = true;
            return t;
        }

        // ---- Components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
                return transform is RectTransform rt ? rt : ReplaceTransform(new RectTransform());
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("Cannot add component of type '" + type.Name + "' to '" + name + "'.");
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null && !rt.IsAbstract) AddComponent(rt);
            var c = (Component)Activator.CreateInstance(type, true);
            Serial.FillNulls(c);
            c._go = this;
            _components.Add(c);
            if (activeInHierarchy) Engine.AwakeAndEnable(this, c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => _components.FirstOrDefault(c => !c._destroyed && type.IsInstanceOfType(c));
        public Component GetComponent(string type) => _components.FirstOrDefault(c => !c._destroyed && c.GetType().Name == type);
        public T[] GetComponents<T>() => _components.Where(c => !c._destroyed).OfType<T>().ToArray();
        public Component[] GetComponents(Type type) => _components.Where(c => !c._destroyed && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => InChildren(includeInactive).OfType<T>().FirstOrDefault();
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => InChildren(includeInactive).FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => InChildren(includeInactive).OfType<T>().ToArray();
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t._parent)
                if (t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject._components)
                        if (!c._destroyed && c is T r) return r;
            return default;
        }

        IEnumerable<Component> InChildren(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in _components.ToArray())
                if (!c._destroyed) yield return c;
            foreach (var child in transform._children.ToArray())
                if (includeInactive || child.gameObject._activeSelf)
                    foreach (var c in child.gameObject.InChildren(includeInactive)) yield return c;
        }

        // ---- Messages ----
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
                foreach (var c in _components.ToArray())
                {
                    if (c._destroyed || !(c is MonoBehaviour)) continue;
                    var m = FindReceiver(c.GetType(), methodName, value);
                    if (m == null) continue;
                    received = true;
                    try { m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value }); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException, c); }
                }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        static MethodInfo FindReceiver(Type type, string name, object value)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0) return m;
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) return m;
                }
            return null;
        }

        // ---- Find ----
        public static GameObject Find(string name)
        {
            var parts = name.Trim('/').Split('/');
            bool rooted = name.StartsWith("/");
            foreach (var go in Engine.Objects.ToArray())
            {
                if (go._destroyed || !go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                var t = go.transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--) { t = t._parent; ok = t != null && t.name == parts[i]; }
                if (ok && (!rooted || t._parent == null)) return go;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        /// <summary>
        /// A tag that is not defined just gives an empty array in this stub. Unity instead throws
        /// an exception saying the tag is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.Objects.Where(g => !g._destroyed && g.tag == tag && g.activeInHierarchy).ToArray();
    }
}
