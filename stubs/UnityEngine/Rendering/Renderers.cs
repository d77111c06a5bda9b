// Stand-in for Unity's renderers, Light and ParticleSystem (UnityEngine): state holders, nothing is drawn.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool _enabled = true;
        [SerializeField] Material _shared;
        Material _instance;

        public bool enabled { get => _enabled; set => _enabled = value; }
        // Unity's "seen by a camera"; here: enabled on an active object.
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public Material sharedMaterial { get { return _shared; } set { _shared = value; _instance = null; } }

        // The first read gives this renderer its own copy of the shared material (a blank one if none was set).
        public Material material
        {
            get
            {
                if (_instance == null)
                {
                    _instance = _shared != null ? new Material(_shared) { name = _shared.name + " (Instance)" } : new Material(Shader.Find("Standard")) { name = "Default-Material (Instance)" };
                    _shared = _instance;
                }
                return _instance;
            }
            set { _shared = _instance = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite _sprite;
        [SerializeField] Color _color = Color.white;

        public Sprite sprite { get => _sprite; set => _sprite = value; }
        public Color color { get => _color; set => _color = value; }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] Mesh _sharedMesh;
        public Mesh sharedMesh { get => _sharedMesh; set => _sharedMesh = value; }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] _positions = new Vector3[0];
        [SerializeField] bool _useWorldSpace = true;
        [SerializeField] AnimationCurve _widthCurve;
        [SerializeField] LineTextureMode _textureMode;

        public bool useWorldSpace { get => _useWorldSpace; set => _useWorldSpace = value; }
        public AnimationCurve widthCurve { get => _widthCurve; set => _widthCurve = value; }
        public LineTextureMode textureMode { get => _textureMode; set => _textureMode = value; }
        public int positionCount { get { return _positions.Length; } set { Array.Resize(ref _positions, value); } }

        public void SetPosition(int index, Vector3 position) { _positions[index] = position; }
        public Vector3 GetPosition(int index) => _positions[index];
        public void SetPositions(Vector3[] positions) { Array.Copy(positions, _positions, Math.Min(positions.Length, _positions.Length)); }
    }

    public class Light : Behaviour
    {
        [SerializeField] Color _color = Color.white;
        [SerializeField] float _intensity = 1f;

        public Color color { get => _color; set => _color = value; }
        public float intensity { get => _intensity; set => _intensity = value; }
    }

    // Plays for its duration in scaled time; particles then live on for their lifetime. Unity's defaults: looping, 5 s, 5 s.
    public class ParticleSystem : Component
    {
        /// <summary>
        /// Only the constant mode is kept; Unity's MinMaxCurve can also hold curves and random
        /// ranges.
        /// </summary>
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] float _constant;
            public MinMaxCurve(float constant) { _constant = constant; }
            public float constant { get => _constant; set => _constant = value; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct EmissionModule
        {
            readonly ParticleSystem _system;
            internal EmissionModule(ParticleSystem system) { _system = system; }
            public bool enabled { get { return _system._emissionEnabled; } set { _system._emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return _system._rateOverTime; } set { _system._rateOverTime = value; } }
        }

        [SerializeField] bool _emissionEnabled = true;
        [SerializeField] MinMaxCurve _rateOverTime = 10f;
        /// <summary>
        /// _played starts false, so nothing emits until Play is called; in Unity, playOnAwake is on
        /// by default and starts the system by itself.
        /// </summary>
        bool _played, _stopped;
        float _emitEnd;

        // --- Stand-in only: Unity's main module looping, duration and start lifetime.
        public bool loop = true;
        public float duration = 5f;
        public float startLifetime = 5f;

        public EmissionModule emission => new EmissionModule(this);
        public bool isPlaying => !_stopped && IsAlive(false);

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            _played = true; _stopped = false;
            _emitEnd = loop ? float.PositiveInfinity : Time.time + duration;
            if (withChildren) foreach (var c in Children()) c.Play(false);
        }

        // Emission ends; particles already out live on for their lifetime.
        public void Stop() => Stop(true);
        public void Stop(bool withChildren)
        {
            _stopped = true;
            _emitEnd = Math.Min(_emitEnd, Time.time);
            if (withChildren) foreach (var c in Children()) c.Stop(false);
        }

        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren)
        {
            if (_played && Time.time < _emitEnd + startLifetime) return true;
            if (withChildren) foreach (var c in Children()) if (c.IsAlive(false)) return true;
            return false;
        }

        ParticleSystem[] Children() => Array.FindAll(GetComponentsInChildren<ParticleSystem>(), c => c != this);
    }
}
