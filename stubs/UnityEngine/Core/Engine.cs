// Stand-in only (no Unity counterpart): the frame loop that plays Unity's host part — messages, activation, destruction, and the knobs tests and the player set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static float FrameTime { get; set; } = 1f / 30f;
        public static bool QuitRequested { get; set; }
        // Fired each frame after Update and the coroutines resumed there (tweening libraries hook here).
        public static event Action Updated;
        // Fired at the start of Reset, for other stand-ins to drop their own state.
        public static event Action Resetting;

        // Scenes in build settings: index = buildIndex; an entry is a scene name or an "Assets/.../Name.unity" path.
        public static List<string> BuildScenes { get; set; } = new List<string>();
        public static void RegisterScene(string name, Action<Scene> build) => SceneManager.Builders[name] = build;

        // Settings read by Application, Debug and Resources; null means the default (env var, then built-in default).
        public static string PersistentDataPath { get; set; }
        public static string ResourcesPath { get; set; }
        public static NetworkReachability InternetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static RuntimePlatform Platform { get; set; } =
            Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), true, out RuntimePlatform p) ? p : RuntimePlatform.LinuxPlayer;
        public static bool DebugBuild { get; set; } = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_DEBUG_BUILD"));

        // Makes Resources.Load(path) return this asset.
        public static void RegisterResource(string path, Object asset) => Resources.Cache[path] = asset;

        // A GameObject outside every scene, like a prefab asset: no messages until it is instantiated.
        public static GameObject NewPrefab(string name) => new GameObject(name, null, false);

        // Runs build with Awake/OnEnable held back until it returns, as when a scene's objects load with their fields set.
        public static void Build(Action build) => BuildIn(CreationScene, build);

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<(Object obj, float at)> PendingDestroys = new List<(Object, float)>();
        static readonly List<Component> PendingStarts = new List<Component>();
        static readonly List<GameObject> _held = new List<GameObject>();
        static int _hold;
        static SceneData _building;
        internal static bool InStep;
        internal static Coroutines.Phase CurrentPhase;

        internal static SceneData CreationScene => _building ?? SceneManager.Active;
        internal static SceneData DontDestroyScene => SceneManager.DontDestroy;

        internal static void BuildIn(SceneData scene, Action build)
        {
            var prev = _building;
            _building = scene;
            _hold++;
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { _hold--; _building = prev; }
            if (_hold > 0) return;
            var held = _held.ToArray();
            _held.Clear();
            foreach (var go in held) ActivateTree(go);
        }

        // ---- Frame loop ----
        public static void Step()
        {
            Time.Advance(FrameTime);
            InStep = true;
            try
            {
                CurrentPhase = Coroutines.Phase.Start;
                SceneManager.ProcessPending();
                RunStarts();
                CurrentPhase = Coroutines.Phase.Fixed;
                // Exactly one FixedUpdate runs per frame whenever timeScale is above zero,
                // whatever FrameTime and fixedDeltaTime are. Unity instead runs zero or more fixed
                // steps each frame, depending on how much time has built up.
                if (Time.timeScale > 0f)
                {
                    float dt = Time.deltaTime;
                    Time.deltaTime = Time.fixedDeltaTime;
                    Time.inFixedTimeStep = true;
                    SendAll("FixedUpdate");
                    Coroutines.Resume(Coroutines.Phase.Fixed);
                    Time.inFixedTimeStep = false;
                    Time.deltaTime = dt;
                }
                CurrentPhase = Coroutines.Phase.Update;
                SendAll("Update");
                Coroutines.RunInvokes();
                Coroutines.Resume(Coroutines.Phase.Update);
                RunLater();
                try { Updated?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
                SendAll("LateUpdate");
                CurrentPhase = Coroutines.Phase.EndOfFrame;
                Coroutines.Resume(Coroutines.Phase.EndOfFrame);
                ProcessDestroys();
            }
            finally { InStep = false; }
        }

        // Stand-in only: an outside service's answer, run after Update on a later frame than the call.
        public static void Later(Action answer) => _later.Add(new KeyValuePair<int, Action>(Time.frameCount, answer));
        static readonly List<KeyValuePair<int, Action>> _later = new List<KeyValuePair<int, Action>>();

        static void RunLater()
        {
            var due = _later.FindAll(q => q.Key < Time.frameCount);
            _later.RemoveAll(q => q.Key < Time.frameCount);
            foreach (var q in due)
            {
                try { q.Value(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public static void Step(int frames) { for (int i = 0; i < frames && !QuitRequested; i++) Step(); }

        public static void Run(float seconds)
        {
            double end = Time._unscaledTime + seconds - 1e-6;
            while (Time._unscaledTime < end && !QuitRequested) Step();
        }

        public static bool RunUntil(Func<bool> cond, float maxSeconds)
        {
            double end = Time._unscaledTime + maxSeconds - 1e-6;
            while (!cond())
            {
                if (Time._unscaledTime >= end || QuitRequested) return false;
                Step();
            }
            return true;
        }

        public static void SendFocus(bool focus) => Broadcast("OnApplicationFocus", focus);
        public static void SendPause(bool pause) => Broadcast("OnApplicationPause", pause);

        // For tests: ends the play session as Unity does (live objects get OnDisable and OnDestroy), then drops
        // whatever is left, one empty active scene "Main", clocks and caches reset.
        public static void Reset()
        {
            foreach (var go in Objects.Where(o => !o._destroyed && o.transform.parent == null).ToList()) DestroyNow(go);
            try { Resetting?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            foreach (var go in Objects)
            {
                go._destroyed = true;
                foreach (var c in go._components) c._destroyed = true;
            }
            Objects.Clear();
            PendingDestroys.Clear();
            PendingStarts.Clear();
            _later.Clear();
            _held.Clear();
            _hold = 0;
            _building = null;
            Coroutines.All.Clear();
            Coroutines.Invokes.Clear();
            BuildScenes = new List<string>();
            SceneManager.Reset();
            Time.Reset();
            QuitRequested = false;
            Resources.Cache.Clear();
            PlayerPrefs.Unload();
            Application.ResetEvents();
            foreach (var id in Object.Registry.Where(kv => !kv.Value.TryGetTarget(out var o) || o._destroyed).Select(kv => kv.Key).ToList())
                Object.Registry.Remove(id);
        }

        // ---- Messages ----
        static readonly Dictionary<(Type, string, bool), MethodInfo> _methods = new Dictionary<(Type, string, bool), MethodInfo>();

        static MethodInfo FindMessage(Type type, string name, bool boolArg)
        {
            if (_methods.TryGetValue((type, name, boolArg), out var m)) return m;
            var args = boolArg ? new[] { typeof(bool) } : Type.EmptyTypes;
            for (var t = type; t != null && t != typeof(Object) && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
            return _methods[(type, name, boolArg)] = m;
        }

        internal static void Send(Object target, string message, object[] args = null)
        {
            var m = FindMessage(target.GetType(), message, args != null);
            if (m == null) return;
            try
            {
                if (m.Invoke(target, args) is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException, target); }
            catch (Exception e) { Debug.LogException(e, target); }
        }

        static bool IsEnabled(Component c) => !(c is Behaviour b) || b._enabled;

        static void SendAll(string message)
        {
            foreach (var go in Objects.ToArray())
            {
                if (go._destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go._components.ToArray())
                    if (!c._destroyed && c._started && c._onEnabled) Send(c, message);
            }
        }

        static void Broadcast(string message, bool arg)
        {
            foreach (var go in Objects.ToArray())
                if (!go._destroyed && go.activeInHierarchy)
                    foreach (var c in go._components.ToArray())
                        if (!c._destroyed && c is MonoBehaviour) Send(c, message, new object[] { arg });
        }

        static void RunStarts()
        {
            while (true)
            {
                var ready = PendingStarts.Where(c => c._destroyed || c._onEnabled).ToList();
                if (ready.Count == 0) return;
                foreach (var c in ready)
                {
                    PendingStarts.Remove(c);
                    c._startQueued = false;
                    if (c._destroyed || c._started) continue;
                    c._started = true;
                    Send(c, "Start");
                }
            }
        }

        // ---- Activation ----
        internal static void AwakeAndEnable(GameObject go, Component c)
        {
            if (_hold > 0) { _held.Add(go); return; }
            AwakeOne(c);
        }

        static void AwakeOne(Component c)
        {
            if (c._destroyed || c is Transform) return;
            if (!c._awoken) { c._awoken = true; Send(c, "Awake"); }
            if (!c._destroyed && c._go.activeInHierarchy && IsEnabled(c)) Enable(c);
        }

        internal static void Enable(Component c)
        {
            if (c._onEnabled) return;
            c._onEnabled = true;
            Send(c, "OnEnable");
            if (!c._started && !c._startQueued) { c._startQueued = true; PendingStarts.Add(c); }
        }

        internal static void Disable(Component c)
        {
            if (!c._onEnabled) return;
            c._onEnabled = false;
            Send(c, "OnDisable");
        }

        internal static void Activate(GameObject go)
        {
            if (_hold > 0) { _held.Add(go); return; }
            ActivateTree(go);
        }

        static void ActivateTree(GameObject go)
        {
            if (go._destroyed || !go.activeInHierarchy) return;
            foreach (var c in go._components.ToArray())
            {
                AwakeOne(c);
                if (!go.activeInHierarchy) return;
            }
            foreach (var child in go.transform._children.ToArray())
                if (child.gameObject._activeSelf) ActivateTree(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go._components.ToArray()) Disable(c);
            Coroutines.Stop(co => ReferenceEquals(co.owner?._go, go));
            foreach (var child in go.transform._children.ToArray())
                if (child.gameObject._activeSelf) Deactivate(child.gameObject);
        }

        // ---- Destruction ----
        static void ProcessDestroys()
        {
            while (true)
            {
                var due = PendingDestroys.Where(p => Time.time >= p.at).ToList();
                if (due.Count == 0) return;
                foreach (var p in due) { PendingDestroys.Remove(p); DestroyNow(p.obj); }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy) Deactivate(go);
                    DestroyTree(go);
                    go.transform.Unlink();
                    break;
                // Destroying a Transform silently does nothing here. Unity instead logs an error
                // saying the Transform cannot be destroyed.
                case Transform _:
                    return;
                case Component c:
                    Disable(c);
                    if (c._awoken) Send(c, "OnDestroy");
                    Kill(c);
                    c._go._components.Remove(c);
                    break;
                case ScriptableObject so:
                    if (so._onEnabled) { so._onEnabled = false; Send(so, "OnDisable"); }
                    Send(so, "OnDestroy");
                    goto default;
                default:
                    obj._destroyed = true;
                    Object.Registry.Remove(obj._id);
                    break;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                if (!c._destroyed && c._awoken && !(c is Transform)) Send(c, "OnDestroy");
                Kill(c);
            }
            foreach (var child in go.transform._children.ToArray()) DestroyTree(child.gameObject);
            go._destroyed = true;
            Objects.Remove(go);
            Object.Registry.Remove(go._id);
        }

        static void Kill(Component c)
        {
            c._destroyed = true;
            Coroutines.Stop(co => ReferenceEquals(co.owner, c));
            Coroutines.Invokes.RemoveAll(i => ReferenceEquals(i.owner, c));
            PendingStarts.Remove(c);
            Object.Registry.Remove(c._id);
        }
    }
}
