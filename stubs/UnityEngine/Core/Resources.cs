// Stand-in for Unity's Resources (UnityEngine): assets read from files under a root folder (UNITY_RESOURCES_PATH, else <app>/Resources); a mixer is {"__type":"AudioMixer","groups":[paths]}; an asset's field may name another asset by its path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        static string Root => Engine.ResourcesPath ?? Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH") ?? Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (Cache.TryGetValue(path, out var cached) && cached != null)
                return systemTypeInstance.IsInstanceOfType(cached) ? cached : null;
            var asset = Read(path, systemTypeInstance);
            if (asset != null) { asset.name = Path.GetFileName(path); Cache[path] = asset; }
            return asset;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object =>
            Object.AllLive().OfType<T>().Where(o => !(o is Component c) || !c._go._destroyed).ToArray();

        /// <summary>
        /// This stub completes the operation at once and frees nothing. Unity unloads unreferenced
        /// assets asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        static Object Read(string path, Type type)
        {
            // GameObject and component types always give null here, so no prefab can be loaded.
            // Unity loads prefab assets from Resources.
            if (typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type)) return null;
            string file = Path.Combine(Root, path);
            bool wantsText = type == typeof(TextAsset) || type == typeof(Object);
            if (File.Exists(file + ".json"))
            {
                string json = File.ReadAllText(file + ".json");
                if (type == typeof(TextAsset)) return new TextAsset(json);
                var soType = typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract ? type : null;
                var named = (JToken.Parse(json) as JObject)?["__type"]?.ToString();
                if (named == "AudioMixer") return new Audio.AudioMixer(JObject.Parse(json)["groups"]?.ToObject<string[]>() ?? new string[0]);
                if (named != null) soType = Serial.FindType(named);
                if (soType != null && typeof(ScriptableObject).IsAssignableFrom(soType) && type.IsAssignableFrom(soType))
                {
                    var so = ScriptableObject.CreateRaw(soType);
                    so.name = Path.GetFileName(path);
                    JsonUtility.FromJsonOverwrite(json, so);
                    ScriptableObject.Init(so);
                    return so;
                }
                return wantsText ? new TextAsset(json) : null;
            }
            if (!wantsText) return null;
            foreach (var ext in new[] { ".txt", ".bytes" })
                if (File.Exists(file + ext)) return new TextAsset(File.ReadAllBytes(file + ext));
            return null;
        }
    }
}
