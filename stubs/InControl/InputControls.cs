// Stand-in for InControl's controls (InControl): one- and two-axis controls with per-frame press edges.
using System;
using UnityEngine;

namespace InControl
{
    public enum InputControlType { Action1, Action2, Action3, Action4, LeftStickX, LeftStickY, DPadX, DPadY, LeftStickLeft, LeftStickRight, LeftStickUp, LeftStickDown }

    /// <summary>A control with a value; pressed while |value| passes StateThreshold. WasPressed/WasReleased last until the frame ends.</summary>
    public class OneAxisInputControl
    {
        const float FirstRepeatDelay = 0.8f, RepeatInterval = 0.1f;
        float _value, _lastValue, _heldTime, _nextRepeat = FirstRepeatDelay;
        bool _state, _lastState, _repeated;

        public float StateThreshold { get; set; }
        public float Value { get { Refresh(); return _value; } }
        public float LastValue { get { Refresh(); return _lastValue; } }
        public bool State { get { Refresh(); return _state; } }
        public bool LastState { get { Refresh(); return _lastState; } }
        public bool IsPressed => State;
        public bool WasPressed { get { Refresh(); return _state && !_lastState; } }
        public bool WasReleased { get { Refresh(); return !_state && _lastState; } }
        /// <summary>True on the frames a held control repeats (after 0.8 s, then every 0.1 s).</summary>
        public bool WasRepeated { get { Refresh(); return _repeated; } }

        /// <summary>Test hook: sets the value now; the press edge it makes lasts until the end of the next frame.</summary>
        public virtual void SetValue(float value)
        {
            _value = value;
            _state = Math.Abs(value) > StateThreshold;
        }

        public void SetState(bool pressed) => SetValue(pressed ? 1f : 0f);

        // Controls computed from others bring themselves up to date when read.
        internal virtual void Refresh() { }

        // A frame passed: edges clear and a held control counts toward its repeats.
        internal void EndFrame(float deltaTime)
        {
            _lastValue = _value; _lastState = _state;
            Hold(deltaTime);
        }

        // Sets the value as one frame's step (as Filter does): edges against the previous step.
        internal void Step(float value, float deltaTime)
        {
            _lastValue = _value; _lastState = _state;
            SetValue(value);
            Hold(_lastState ? deltaTime : 0f);
        }

        void Hold(float deltaTime)
        {
            _repeated = false;
            if (!_state) { _heldTime = 0f; _nextRepeat = FirstRepeatDelay; return; }
            _heldTime += deltaTime;
            if (_heldTime >= _nextRepeat) { _repeated = true; _nextRepeat += RepeatInterval; }
        }

        public static implicit operator bool(OneAxisInputControl control) => control.IsPressed;
        public static implicit operator float(OneAxisInputControl control) => control.Value;
    }

    /// <summary>A control of a device, found by its type.</summary>
    public class InputControl : OneAxisInputControl
    {
        internal Action Changed;
        public InputControlType Target { get; }

        public InputControl(InputControlType target) { Target = target; }

        public override void SetValue(float value)
        {
            base.SetValue(value);
            Changed?.Invoke();
        }
    }

    /// <summary>A stick or pad: X and Y, with Left/Right/Up/Down as one-axis controls.</summary>
    public class TwoAxisInputControl
    {
        float _threshold, _x, _y;
        readonly OneAxisInputControl _left = new OneAxisInputControl(), _right = new OneAxisInputControl(),
                                     _up = new OneAxisInputControl(), _down = new OneAxisInputControl();

        public float X { get { Refresh(); return _x; } }
        public float Y { get { Refresh(); return _y; } }
        public Vector2 Vector => new Vector2(X, Y);
        public OneAxisInputControl Left { get { Refresh(); return _left; } }
        public OneAxisInputControl Right { get { Refresh(); return _right; } }
        public OneAxisInputControl Up { get { Refresh(); return _up; } }
        public OneAxisInputControl Down { get { Refresh(); return _down; } }
        public bool IsPressed => Left.IsPressed || Right.IsPressed || Up.IsPressed || Down.IsPressed;
        public bool WasPressed => IsPressed && !(Left.LastState || Right.LastState || Up.LastState || Down.LastState);

        public float StateThreshold
        {
            get => _threshold;
            set { _threshold = value; _left.StateThreshold = _right.StateThreshold = _up.StateThreshold = _down.StateThreshold = value; }
        }

        /// <summary>Takes another control's axes as this frame's step.</summary>
        public void Filter(TwoAxisInputControl twoAxisInputControl, float deltaTime)
        {
            _x = twoAxisInputControl.X; _y = twoAxisInputControl.Y;
            _left.Step(Math.Max(0f, -_x), deltaTime); _right.Step(Math.Max(0f, _x), deltaTime);
            _down.Step(Math.Max(0f, -_y), deltaTime); _up.Step(Math.Max(0f, _y), deltaTime);
        }

        internal virtual void Refresh() { }

        internal void Set(float x, float y)
        {
            _x = x; _y = y;
            _left.SetValue(Math.Max(0f, -x)); _right.SetValue(Math.Max(0f, x));
            _down.SetValue(Math.Max(0f, -y)); _up.SetValue(Math.Max(0f, y));
        }

        internal void EndFrame(float deltaTime)
        {
            _left.EndFrame(deltaTime); _right.EndFrame(deltaTime); _up.EndFrame(deltaTime); _down.EndFrame(deltaTime);
        }
    }
}
