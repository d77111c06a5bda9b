// Stand-in for Unity's Input and Touch (UnityEngine): input state that tests and the player set with the Set* methods.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // Axes and buttons of Unity's default input settings; other names throw as in Unity unless set here first.
        static readonly string[] _defaultNames = { "Horizontal", "Vertical", "Fire1", "Fire2", "Fire3", "Jump", "Mouse X", "Mouse Y", "Mouse ScrollWheel", "Submit", "Cancel" };
        static readonly HashSet<string> _names = new HashSet<string>(_defaultNames);
        static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        // Held controls, and the presses and releases waiting for / visible during one frame.
        static readonly HashSet<string> _held = new HashSet<string>(), _nextDown = new HashSet<string>(), _nextUp = new HashSet<string>(), _down = new HashSet<string>(), _up = new HashSet<string>();
        static int _frame = -1;
        static Touch[] _touches = new Touch[0];

        static Input() { Engine.Resetting += Clear; }

        public static Vector3 mousePosition { get; private set; }
        public static Vector3 acceleration { get; private set; }
        public static Touch[] touches => (Touch[])_touches.Clone();
        public static int touchCount => _touches.Length;

        public static bool anyKeyDown { get { Sync(); foreach (var id in _down) if (id[0] != 'b') return true; return false; } }
        public static bool GetKey(KeyCode key) => _held.Contains("k" + key);
        public static bool GetKeyDown(KeyCode key) => Down("k" + key);
        public static bool GetMouseButton(int button) => _held.Contains("m" + button);
        public static bool GetMouseButtonDown(int button) => Down("m" + button);
        public static bool GetMouseButtonUp(int button) { Sync(); return _up.Contains("m" + button); }
        public static bool GetButtonDown(string buttonName) { Check(buttonName); return Down("b" + buttonName); }
        public static float GetAxis(string axisName) { Check(axisName); return _axes.TryGetValue(axisName, out var v) ? v : 0f; }

        // --- Stand-in only (Engine.Reset clears it all): a press or release set between frames shows in GetXDown/GetXUp during the next frame only.
        public static void SetKey(KeyCode key, bool held) { Set("k" + key, held); }
        public static void SetMouseButton(int button, bool held) { Set("m" + button, held); }
        public static void SetButton(string buttonName, bool held) { _names.Add(buttonName); Set("b" + buttonName, held); }
        public static void SetAxis(string axisName, float value) { _names.Add(axisName); _axes[axisName] = value; }
        public static void SetMousePosition(Vector3 position) { mousePosition = position; }
        public static void SetAcceleration(Vector3 value) { acceleration = value; }
        public static void SetTouches(params Touch[] value) { _touches = value ?? new Touch[0]; }

        static void Clear()
        {
            _held.Clear(); _nextDown.Clear(); _nextUp.Clear(); _down.Clear(); _up.Clear(); _axes.Clear(); _touches = new Touch[0];
            _names.Clear(); _names.UnionWith(_defaultNames);
            mousePosition = Vector3.zero; acceleration = Vector3.zero; _frame = -1;
        }

        static void Check(string name)
        {
            if (name == null || !_names.Contains(name))
                throw new ArgumentException("Input Axis " + name + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
        }

        static void Set(string id, bool held)
        {
            if (held == _held.Contains(id)) return;
            if (held) { _held.Add(id); _nextDown.Add(id); }
            else { _held.Remove(id); _nextUp.Add(id); }
        }

        static bool Down(string id) { Sync(); return _down.Contains(id); }

        // On the first read of a new frame, the waiting presses become that frame's presses.
        static void Sync()
        {
            if (Time.frameCount == _frame) return;
            _frame = Time.frameCount;
            _down.Clear(); _up.Clear();
            _down.UnionWith(_nextDown); _up.UnionWith(_nextUp);
            _nextDown.Clear(); _nextUp.Clear();
        }
    }
}
