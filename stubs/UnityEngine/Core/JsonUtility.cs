// Stand-in for Unity's JsonUtility (UnityEngine), plus the serialized-field rules that Instantiate shares with it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            if (obj is Object o && !(o is MonoBehaviour) && !(o is ScriptableObject))
                throw new ArgumentException("JsonUtility.ToJson does not support engine types.");
            return Serial.WriteObject(obj, 0).ToString(prettyPrint ? Formatting.Indented : Formatting.None);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            if (type.IsAbstract || type.IsInterface) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            return Serial.Populate(Serial.Parse(json), Serial.CreateDefault(type), 0);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrEmpty(json)) return;
            Serial.Populate(Serial.Parse(json), objectToOverwrite, 0);
        }
    }

    // Unity's serialization rules: public or [SerializeField] fields (not [NonSerialized], not readonly) of serializable types.
    internal static class Serial
    {
        const int MaxDepth = 10;
        static readonly Assembly EngineAssembly = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        static readonly HashSet<Type> _stop = new HashSet<Type> { typeof(object), typeof(ValueType), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };

        internal static Type FindType(string name)
        {
            if (_types.TryGetValue(name, out var t)) return t;
            t = Type.GetType(name) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(x => x != null)
                ?? AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                    .FirstOrDefault(x => x.Name == name || x.FullName == name);
            if (t != null) _types[name] = t;
            return t;
        }

        internal static FieldInfo[] Fields(Type type)
        {
            if (_fields.TryGetValue(type, out var fs)) return fs;
            bool engineStruct = type.IsValueType && type.Assembly == EngineAssembly;
            var chain = new List<Type>();
            for (var t = type; t != null && !_stop.Contains(t); t = t.BaseType) chain.Insert(0, t);
            return _fields[type] = chain
                .SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsNotSerialized && (engineStruct || (f.IsPublic && !f.IsInitOnly) || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType))
                .ToArray();
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static Type ElementOf(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray ? t.GetArrayRank() == 1 : IsList(t))
            {
                var e = ElementOf(t);
                return !e.IsArray && !IsList(e) && IsSerializable(e);
            }
            if (t.IsAbstract || t.IsInterface || t.ContainsGenericParameters || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsValueType && t.Assembly == EngineAssembly) return true;
            return t.IsSerializable && !(t.Namespace ?? "").StartsWith("System");
        }

        internal static object CreateDefault(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsValueType) return Activator.CreateInstance(t);
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        // A fresh value for a field that deserialization leaves empty: Unity never leaves serializable nested data null.
        static object Default(Type t, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t) || t.IsValueType) return null;
            if (t == typeof(string) || t.IsArray || IsList(t)) return CreateDefault(t);
            return depth > MaxDepth ? null : Populate(new JObject(), CreateDefault(t), depth + 1);
        }

        // Unity's serializer never leaves a serializable field of a new component or asset null.
        internal static void FillNulls(object target)
        {
            foreach (var f in Fields(target.GetType()))
                if (f.GetValue(target) == null) f.SetValue(target, Default(f.FieldType, 0));
        }

        static void Call(object o, bool before)
        {
            if (!(o is ISerializationCallbackReceiver r)) return;
            try { if (before) r.OnBeforeSerialize(); else r.OnAfterDeserialize(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- Writing ----
        internal static JObject WriteObject(object v, int depth)
        {
            Call(v, true);
            var o = new JObject();
            if (depth <= MaxDepth)
                foreach (var f in Fields(v.GetType())) o[f.Name] = Write(f.GetValue(v), f.FieldType, depth + 1);
            return o;
        }

        static JToken Write(object v, Type t, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t)) return new JObject { ["instanceID"] = v is Object o && o != null ? o._id : 0 };
            if (t == typeof(string)) return new JValue((string)v ?? "");
            if (t.IsEnum) return new JValue(Convert.ToInt64(v));
            if (t.IsPrimitive) return new JValue(v);
            if (t.IsArray || IsList(t))
            {
                var arr = new JArray();
                if (v != null) foreach (var x in (IEnumerable)v) arr.Add(Write(x, ElementOf(t), depth + 1));
                return arr;
            }
            return WriteObject(v ?? CreateDefault(t), depth);
        }

        // ---- Reading ----
        internal static JObject Parse(string json)
        {
            JToken tok;
            try
            {
                using var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
                tok = JToken.ReadFrom(reader);
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            return tok as JObject ?? throw new ArgumentException("JSON must represent an object type.");
        }

        internal static object Populate(JObject o, object target, int depth)
        {
            foreach (var f in Fields(target.GetType()))
            {
                var tok = o[f.Name];
                if (tok != null) { if (TryRead(tok, f.FieldType, f.GetValue(target), depth, out var val)) f.SetValue(target, val); }
                else if (f.GetValue(target) == null) f.SetValue(target, Default(f.FieldType, depth));
            }
            Call(target, false);
            return target;
        }

        static bool TryRead(JToken tok, Type t, object existing, int depth, out object val)
        {
            val = null;
            try
            {
                // This stub also accepts a JSON string for an engine-object field and loads it
                // through Resources. Unity's JsonUtility only resolves such fields through the
                // instanceID object form.
                if (typeof(Object).IsAssignableFrom(t))
                {
                    // A shipped asset names another asset it references by its Resources path.
                    if (tok.Type == JTokenType.String) { val = Resources.Load((string)tok, t); return true; }
                    var id = (tok as JObject)?["instanceID"];
                    var obj = id == null ? null : Object.FindById((int)id);
                    if (obj != null && t.IsInstanceOfType(obj)) val = obj;
                    return true;
                }
                if (t == typeof(string))
                {
                    if (!(tok is JValue sv)) return false;
                    val = sv.Value == null ? "" : Convert.ToString(sv.Value, CultureInfo.InvariantCulture);
                    return true;
                }
                if (t.IsEnum)
                {
                    val = tok.Type == JTokenType.String ? Enum.Parse(t, (string)tok) : Enum.ToObject(t, (long)tok);
                    return true;
                }
                if (t.IsPrimitive)
                {
                    val = Convert.ChangeType(((JValue)tok).Value, t, CultureInfo.InvariantCulture);
                    return true;
                }
                if (t.IsArray || IsList(t))
                {
                    if (!(tok is JArray arr)) return false;
                    var e = ElementOf(t);
                    var items = arr.Select(x => TryRead(x, e, null, depth + 1, out var v) ? v : e.IsValueType ? Activator.CreateInstance(e) : Default(e, depth + 1)).ToList();
                    if (t.IsArray)
                    {
                        var a = Array.CreateInstance(e, items.Count);
                        for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                        val = a;
                    }
                    else
                    {
                        var list = (IList)Activator.CreateInstance(t);
                        foreach (var x in items) list.Add(x);
                        val = list;
                    }
                    return true;
                }
                if (!(tok is JObject jo) || depth > MaxDepth) return false;
                val = Populate(jo, existing ?? CreateDefault(t), depth + 1);
                return true;
            }
            catch (Exception) { return false; }
        }

        // ---- Copying (Instantiate) ----
        internal static void CopyObject(object src, object dst, Dictionary<Object, Object> map)
        {
            Call(src, true);
            CopyFields(src, dst, map, 0);
            Call(dst, false);
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(dst.GetType())) f.SetValue(dst, Clone(f.GetValue(src), f.FieldType, map, depth + 1));
        }

        static object Clone(object v, Type t, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map != null && map.TryGetValue(o, out var m) ? m : o;
            if (t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && t.Assembly == EngineAssembly)) return v;
            if (v is Array a)
            {
                var e = t.GetElementType();
                var r = Array.CreateInstance(e, a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Clone(a.GetValue(i), e, map, depth + 1), i);
                return r;
            }
            if (IsList(t))
            {
                var e = ElementOf(t);
                var r = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) r.Add(Clone(x, e, map, depth + 1));
                return r;
            }
            if (depth > MaxDepth) return t.IsValueType ? v : null;
            var d = t.IsValueType ? Activator.CreateInstance(t) : CreateDefault(t);
            Call(v, true);
            CopyFields(v, d, map, depth);
            Call(d, false);
            return d;
        }
    }
}
