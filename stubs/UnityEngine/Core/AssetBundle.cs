// Stand-in for Unity's AssetBundle, AssetBundleRequest and AssetBundleManifest (UnityEngine): a bundle's bytes are
// UTF-8 JSON {"assets": {"<name>": {...}}}; each asset is a ScriptableObject in Unity JSON naming its type in "__type",
// a blank {"__type":"Texture2D","width":..,"height":..}, or {"__type":"AssetBundleManifest","bundles":[..]};
// {"asset":"<name>"} inside an asset refers to another asset of the bundle. Other keys (such as "scenes") are not read.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        // Null (with an error logged) when the bytes are not a bundle.
        internal static AssetBundle FromBytes(byte[] binary)
        {
            JObject assets;
            try { assets = (JObject)JObject.Parse(Encoding.UTF8.GetString(binary))["assets"] ?? new JObject(); }
            catch (Exception) { Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'."); return null; }
            var bundle = new AssetBundle();
            var made = new List<(Object obj, JObject json)>();
            foreach (var p in assets.Properties())
            {
                var json = (JObject)p.Value;
                string typeName = (string)json["__type"];
                Object obj;
                if (typeName == "Texture2D") obj = new Texture2D((int?)json["width"] ?? 8, (int?)json["height"] ?? 8);
                else if (typeName == "AssetBundleManifest") obj = new AssetBundleManifest(json["bundles"]?.ToObject<string[]>() ?? new string[0]);
                else
                {
                    var type = typeName == null ? null : Serial.FindType(typeName);
                    if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type)) { Debug.LogError("Unknown asset type '" + typeName + "' of " + p.Name); continue; }
                    obj = ScriptableObject.CreateRaw(type);
                    made.Add((obj, json));
                }
                obj.name = p.Name;
                bundle._assets[p.Name] = obj;
            }
            foreach (var (obj, json) in made) JsonUtility.FromJsonOverwrite(Link(json, bundle).ToString(), obj);
            foreach (var (obj, _) in made) ScriptableObject.Init((ScriptableObject)obj);
            return bundle;
        }

        static JToken Link(JToken tok, AssetBundle bundle)
        {
            if (tok is JObject o)
            {
                if (o.Count == 1 && o["asset"] is JValue v)
                    return new JObject { ["instanceID"] = bundle._assets.TryGetValue((string)v, out var a) ? a._id : 0 };
                return new JObject(o.Properties().Select(p => new JProperty(p.Name, Link(p.Value, bundle))));
            }
            return tok is JArray arr ? new JArray(arr.Select(t => Link(t, bundle))) : tok;
        }

        public Object LoadAsset(string name) => _assets.TryGetValue(name, out var a) ? a : null;

        // Answers on a later frame, as Unity's does.
        public AssetBundleRequest LoadAssetAsync(string name) => new AssetBundleRequest(LoadAsset(name));

        // Unloads the bundle; with unloadAllLoadedObjects false its assets stay usable.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var a in _assets.Values) Engine.DestroyNow(a);
            _assets.Clear();
            Engine.DestroyNow(this);
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        readonly Object _asset;
        readonly int _frame = Time.frameCount;

        internal AssetBundleRequest(Object asset)
        {
            _asset = asset;
            Engine.Updated += Poll;
        }

        public Object asset => isDone ? _asset : null;

        void Poll()
        {
            if (Time.frameCount <= _frame) return;
            Engine.Updated -= Poll;
            Complete();
        }
    }

    public class AssetBundleManifest : Object
    {
        readonly string[] _bundles;
        internal AssetBundleManifest(string[] bundles) { _bundles = bundles; }
        public string[] GetAllAssetBundles() => (string[])_bundles.Clone();
    }
}
