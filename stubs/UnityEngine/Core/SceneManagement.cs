// Stand-in for Unity's SceneManager, Scene, SceneUtility and LoadSceneMode (UnityEngine.SceneManagement): scenes load empty unless a builder is registered (Engine.RegisterScene).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        internal int handle, buildIndex = -1;
        internal string name, path;
        internal bool loaded, valid = true;
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly SceneData _d;
        internal Scene(SceneData d) { _d = d; }
        internal SceneData Data => _d;

        bool Valid => _d != null && _d.valid;
        public int handle => _d?.handle ?? 0;
        public string name => Valid ? _d.name : null;
        public string path => Valid ? _d.path : null;
        public int buildIndex => Valid ? _d.buildIndex : -1;
        public bool isLoaded => Valid && _d.loaded;
        public bool IsValid() => Valid;
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects()
        {
            var d = _d;
            return Valid ? Engine.Objects.Where(g => !g._destroyed && g._scene == d && g.transform.parent == null).ToArray() : new GameObject[0];
        }

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex) =>
            buildIndex >= 0 && buildIndex < Engine.BuildScenes.Count ? SceneManager.PathOf(Engine.BuildScenes[buildIndex]) : "";
        public static int GetBuildIndexByScenePath(string scenePath) => SceneManager.IndexOf(scenePath);
    }

    public static class SceneManager
    {
        internal static readonly List<SceneData> Scenes = new List<SceneData>();
        internal static readonly Dictionary<string, Action<Scene>> Builders = new Dictionary<string, Action<Scene>>();
        static readonly List<(AsyncOperation op, SceneData scene, LoadSceneMode mode, bool unload)> Pending = new List<(AsyncOperation, SceneData, LoadSceneMode, bool)>();
        static SceneData _ddol;
        static int _nextHandle;
        internal static SceneData Active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        static SceneManager() { Reset(); }

        internal static void Reset()
        {
            Scenes.Clear();
            Builders.Clear();
            Pending.Clear();
            _ddol = null;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
            Active = NewScene("Main", -1);
            Active.loaded = true;
        }

        internal static SceneData DontDestroy => _ddol ??= new SceneData { handle = ++_nextHandle, name = "DontDestroyOnLoad", loaded = true };

        internal static string NameOf(string entry) => Path.GetFileNameWithoutExtension(entry);
        internal static string PathOf(string entry) => entry.Contains("/") ? entry : "Assets/Scenes/" + entry + ".unity";
        internal static int IndexOf(string nameOrPath) =>
            Engine.BuildScenes.FindIndex(e => e == nameOrPath || NameOf(e) == nameOrPath || PathOf(e) == nameOrPath);

        static SceneData NewScene(string name, int index)
        {
            var d = new SceneData { handle = ++_nextHandle, name = name, buildIndex = index, path = index >= 0 ? PathOf(Engine.BuildScenes[index]) : PathOf(name) };
            Scenes.Add(d);
            return d;
        }

        public static int sceneCount => Scenes.Count;
        public static int sceneCountInBuildSettings => Engine.BuildScenes.Count;
        public static Scene GetActiveScene() => new Scene(Active);
        public static Scene GetSceneAt(int index) => new Scene(Scenes[index]);
        public static Scene GetSceneByName(string name) => new Scene(Scenes.FirstOrDefault(s => s.name == name || s.path == name));
        public static Scene GetSceneByPath(string path) => new Scene(Scenes.FirstOrDefault(s => s.path == path));
        public static Scene GetSceneByBuildIndex(int index) => new Scene(index < 0 ? null : Scenes.FirstOrDefault(s => s.buildIndex == index));

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            var old = Active;
            Active = scene.Data;
            if (old != Active) Safe(() => activeSceneChanged?.Invoke(new Scene(old), scene));
            return true;
        }

        public static void LoadScene(string sceneName) => Load(sceneName, -1, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Load(sceneName, -1, mode);
        public static void LoadScene(int sceneBuildIndex) => Load(null, sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Load(null, sceneBuildIndex, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Load(sceneName, -1, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Load(sceneName, -1, mode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Load(null, sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => Load(null, sceneBuildIndex, mode);

        public static AsyncOperation UnloadSceneAsync(string sceneName) => Unload(GetSceneByName(sceneName).Data);
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => Unload(GetSceneByBuildIndex(sceneBuildIndex).Data);
        public static AsyncOperation UnloadSceneAsync(Scene scene) => Unload(scene.IsValid() ? scene.Data : null);

        // Loads happen at the start of a later frame step, as Unity's do.
        static AsyncOperation Load(string name, int index, LoadSceneMode mode)
        {
            // A name that is not in Engine.BuildScenes gives index -1, and the load still goes
            // ahead as a scene with no build index. Unity logs an error for a scene missing from
            // the build settings and does not load it.
            if (name != null) index = IndexOf(name);
            else if (index < 0 || index >= Engine.BuildScenes.Count)
            {
                Debug.LogError("Cannot load scene: Invalid scene name (empty string) and invalid build index " + index);
                return null;
            }
            var d = NewScene(name != null ? NameOf(name) : NameOf(Engine.BuildScenes[index]), index);
            var op = new AsyncOperation();
            Pending.Add((op, d, mode, false));
            return op;
        }

        static AsyncOperation Unload(SceneData d)
        {
            if (d == null || !d.valid) throw new ArgumentException("Scene to unload is invalid");
            if (Scenes.Count(s => s.loaded) <= 1 && d.loaded) { Debug.LogError("Unloading the last loaded scene is not supported."); return null; }
            var op = new AsyncOperation();
            Pending.Add((op, d, LoadSceneMode.Additive, true));
            return op;
        }

        internal static void ProcessPending()
        {
            foreach (var p in Pending.ToArray())
            {
                if (!p.unload && !p.op.allowSceneActivation) { p.op._progress = 0.9f; continue; }
                Pending.Remove(p);
                if (p.unload) UnloadNow(p.scene); else LoadNow(p.scene, p.mode);
                p.op.Complete();
            }
        }

        static void LoadNow(SceneData d, LoadSceneMode mode)
        {
            if (!d.valid) return;
            var old = Active;
            d.loaded = true;
            if (mode == LoadSceneMode.Single || old == null || !old.valid) Active = d;
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in Scenes.ToArray()) if (s != d && s.loaded) UnloadNow(s);
                Time._levelTime = 0;
            }
            if (Builders.TryGetValue(d.name, out var build)) Engine.BuildIn(d, () => build(new Scene(d)));
            if (Active != old) Safe(() => activeSceneChanged?.Invoke(new Scene(old), new Scene(Active)));
            Safe(() => sceneLoaded?.Invoke(new Scene(d), mode));
        }

        static void UnloadNow(SceneData d)
        {
            if (!d.valid) return;
            foreach (var go in Engine.Objects.ToArray())
                if (!go._destroyed && go._scene == d && go.transform.parent == null) Engine.DestroyNow(go);
            d.loaded = false;
            Scenes.Remove(d);
            if (Active == d) Active = Scenes.FirstOrDefault(s => s.loaded);
            Safe(() => sceneUnloaded?.Invoke(new Scene(d)));
            d.valid = false;
        }

        static void Safe(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}
