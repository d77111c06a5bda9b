// Stand-in for InControl's player actions (InControl): action sets whose actions read bound keys and device controls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    public enum Key
    {
        None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, LeftArrow, RightArrow, Space, Return, Escape
    }

    public abstract class BindingSource
    {
        internal abstract float GetValue(InputDevice device);
    }

    /// <summary>Keys held together (read through UnityEngine.Input.GetKey with the KeyCode of the same name).</summary>
    public class KeyBindingSource : BindingSource
    {
        readonly Key[] _keys;
        public KeyBindingSource(params Key[] keys) { _keys = keys; }

        internal override float GetValue(InputDevice device)
        {
            foreach (var key in _keys)
                if (!Enum.TryParse(key.ToString(), out KeyCode code) || !Input.GetKey(code)) return 0f;
            return _keys.Length > 0 ? 1f : 0f;
        }
    }

    public class DeviceBindingSource : BindingSource
    {
        readonly InputControlType _control;
        public DeviceBindingSource(InputControlType control) { _control = control; }
        internal override float GetValue(InputDevice device)
        {
            switch (_control)
            {
                case InputControlType.LeftStickLeft: return device.LeftStick.Left.Value;
                case InputControlType.LeftStickRight: return device.LeftStick.Right.Value;
                case InputControlType.LeftStickUp: return device.LeftStick.Up.Value;
                case InputControlType.LeftStickDown: return device.LeftStick.Down.Value;
                default: return device.GetControl(_control).Value;
            }
        }
    }

    /// <summary>A set of actions; read from Device, or from InputManager.ActiveDevice while Device is null.</summary>
    public abstract class PlayerActionSet
    {
        internal bool destroyed;
        public InputDevice Device { get; set; }

        protected PlayerAction CreatePlayerAction(string name) => new PlayerAction(name, this);

        protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeXAction, PlayerAction positiveXAction,
                                                                PlayerAction negativeYAction, PlayerAction positiveYAction) =>
            new PlayerTwoAxisAction(negativeXAction, positiveXAction, negativeYAction, positiveYAction);

        /// <summary>After this the set's actions read as released.</summary>
        public void Destroy() { destroyed = true; }
    }

    /// <summary>An action pressed while any binding is; its press edges are against the previous frame it was read in.</summary>
    public class PlayerAction : OneAxisInputControl
    {
        readonly PlayerActionSet _owner;
        readonly List<BindingSource> _bindings = new List<BindingSource>();
        int _frame = -1;

        public string Name { get; }

        internal PlayerAction(string name, PlayerActionSet owner) { Name = name; _owner = owner; }

        public void AddDefaultBinding(params Key[] keys) => AddDefaultBinding(new KeyBindingSource(keys));
        public void AddDefaultBinding(InputControlType control) => AddDefaultBinding(new DeviceBindingSource(control));
        public void AddDefaultBinding(BindingSource binding) => _bindings.Add(binding);

        internal override void Refresh()
        {
            if (_frame != Time.frameCount) { _frame = Time.frameCount; EndFrame(Time.unscaledDeltaTime); }
            float value = 0f;
            var device = _owner.Device ?? InputManager.ActiveDevice;
            if (!_owner.destroyed)
                foreach (var binding in _bindings) value = Math.Max(value, binding.GetValue(device));
            SetValue(value);
        }
    }

    /// <summary>X is positive minus negative X action, Y likewise.</summary>
    public class PlayerTwoAxisAction : TwoAxisInputControl
    {
        readonly PlayerAction _negativeX, _positiveX, _negativeY, _positiveY;
        int _frame = -1;

        internal PlayerTwoAxisAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
        {
            _negativeX = negativeX; _positiveX = positiveX; _negativeY = negativeY; _positiveY = positiveY;
        }

        internal override void Refresh()
        {
            if (_frame != Time.frameCount) { _frame = Time.frameCount; EndFrame(Time.unscaledDeltaTime); }
            Set(_positiveX.Value - _negativeX.Value, _positiveY.Value - _negativeY.Value);
        }
    }
}
