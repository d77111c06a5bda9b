// Stand-in for Unity's Material, Shader, Texture, Texture2D, RenderTexture, Sprite and Mesh (UnityEngine): property stores, nothing is drawn.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public class Shader : Object
    {
        // --- Stand-in only: the last value each SetGlobal* call gave, by property name.
        public static readonly Dictionary<string, object> globals = new Dictionary<string, object>();
        static Shader() { Engine.Resetting += globals.Clear; }

        /// <summary>
        /// Any name gives a new shader in this stub; Unity returns null for a shader it cannot
        /// find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static void SetGlobalColor(string name, Color value) { globals[name] = value; }
        public static void SetGlobalFloat(string name, float value) { globals[name] = value; }
        public static void SetGlobalInt(string name, int value) { globals[name] = (float)value; }
    }

    public class Material : Object
    {
        // Numbers are kept as float, as Unity does for SetInt.
        readonly Dictionary<string, object> _props = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var p in source._props) _props[p.Key] = p.Value;
        }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        /// <summary>
        /// True for _Color and for names already set; Unity answers from the properties the shader
        /// declares.
        /// </summary>
        public bool HasProperty(string name) => name == "_Color" || _props.ContainsKey(name);
        public void SetFloat(string name, float value) { _props[name] = value; }
        public float GetFloat(string name) => _props.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetInt(string name, int value) { _props[name] = (float)value; }
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetColor(string name, Color value) { _props[name] = value; }
        public Color GetColor(string name) => _props.TryGetValue(name, out var v) && v is Color c ? c : (name == "_Color" ? Color.white : Color.clear);
        public void SetTexture(string name, Texture value) { _props[name] = value; }
        public Texture GetTexture(string name) => _props.TryGetValue(name, out var v) ? v as Texture : null;
    }

    public class Texture : Object
    {
        static int _lastHandle;
        readonly IntPtr _handle = (IntPtr)Interlocked.Increment(ref _lastHandle);
        protected int _width, _height;

        public virtual int width => _width;
        public virtual int height => _height;
        // A token unique to this texture; no native memory stands behind it.
        public IntPtr GetNativeTexturePtr() => _handle;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            _width = width; _height = height; format = textureFormat;
        }

        public TextureFormat format { get; private set; }
        // --- Stand-in only: the bytes last given to LoadRawTextureData.
        public byte[] rawData { get; private set; }

        /// <summary>
        /// The array is kept as given, not copied or size-checked; Unity copies the data into the
        /// texture and throws when too few bytes are given.
        /// </summary>
        public void LoadRawTextureData(byte[] data) { rawData = data; }
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { _width = width; _height = height; this.depth = depth; }
        public int depth { get; set; }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Texture2D texture { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                var center = new Vector3(size.x * 0.5f - pivot.x / pixelsPerUnit, size.y * 0.5f - pivot.y / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }

        // pivot is given in 0..1 of the rect, kept in pixels as Unity does.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = "" };
    }

    public class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }
}
