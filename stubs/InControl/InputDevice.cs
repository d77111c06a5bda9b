// Stand-in for InControl's devices and InputManager (InControl): devices that tests attach and whose controls tests set.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace InControl
{
    public enum InputDeviceStyle { Unknown, Xbox360, XboxOne, PlayStation2, PlayStation3, PlayStation4 }

    /// <summary>A controller. Tests set its state with GetControl(type).SetValue/SetState; sticks and pads follow their X/Y controls.</summary>
    public class InputDevice
    {
        /// <summary>The device InputManager reports while none is attached; nothing on it is ever pressed.</summary>
        public static readonly InputDevice Null = new InputDevice("None");

        readonly Dictionary<InputControlType, InputControl> _controls = new Dictionary<InputControlType, InputControl>();

        public string Name { get; }
        public InputDeviceStyle DeviceStyle { get; set; }
        public TwoAxisInputControl LeftStick { get; } = new TwoAxisInputControl();
        public TwoAxisInputControl DPad { get; } = new TwoAxisInputControl();
        /// <summary>The d-pad while it is pressed, else the left stick.</summary>
        public TwoAxisInputControl Direction { get; } = new TwoAxisInputControl();
        /// <summary>Last strengths passed to Vibrate (read by tests).</summary>
        public float LeftVibration { get; private set; }
        public float RightVibration { get; private set; }

        public InputDevice(string name)
        {
            Name = name;
            foreach (InputControlType type in Enum.GetValues(typeof(InputControlType)))
            {
                var control = new InputControl(type);
                control.Changed = OnControlChanged;
                _controls[type] = control;
            }
        }

        public InputControl GetControl(InputControlType type) => _controls[type];
        public InputControl Action1 => _controls[InputControlType.Action1];
        public InputControl Action2 => _controls[InputControlType.Action2];
        public InputControl Action3 => _controls[InputControlType.Action3];
        public InputControl Action4 => _controls[InputControlType.Action4];
        public bool AnyButtonWasPressed => Action1.WasPressed || Action2.WasPressed || Action3.WasPressed || Action4.WasPressed;
        public InputControl LeftStickX => _controls[InputControlType.LeftStickX];
        public InputControl LeftStickY => _controls[InputControlType.LeftStickY];

        public void Vibrate(float leftMotor, float rightMotor)
        {
            LeftVibration = leftMotor;
            RightVibration = rightMotor;
        }

        void OnControlChanged()
        {
            LeftStick.Set(LeftStickX.Value, LeftStickY.Value);
            DPad.Set(_controls[InputControlType.DPadX].Value, _controls[InputControlType.DPadY].Value);
            var from = DPad.IsPressed ? DPad : LeftStick;
            Direction.Set(from.X, from.Y);
            InputManager.MadeActive(this);
        }

        internal void EndFrame(float deltaTime)
        {
            foreach (var control in _controls.Values) control.EndFrame(deltaTime);
            LeftStick.EndFrame(deltaTime); DPad.EndFrame(deltaTime); Direction.EndFrame(deltaTime);
        }
    }

    /// <summary>A device read through Unity's input; tests create one to stand for a gamepad.</summary>
    public class UnityInputDevice : InputDevice
    {
        public UnityInputDevice(string name) : base(name) { }
    }

    public static class InputManager
    {
        static readonly List<InputDevice> _devices = new List<InputDevice>();
        static InputDevice _active;

        public static ReadOnlyCollection<InputDevice> Devices => _devices.AsReadOnly();

        /// <summary>The device with the latest input (or the first attached); InputDevice.Null while none is attached.</summary>
        public static InputDevice ActiveDevice => _active ?? InputDevice.Null;

        static InputManager()
        {
            Engine.Updated += EndFrame;
            Engine.Resetting += () => { _devices.Clear(); _active = null; };
        }

        /// <summary>Test hook: plugs in a device; its press edges clear at the end of each frame. Engine.Reset unplugs all.</summary>
        public static void AttachDevice(InputDevice device)
        {
            if (!_devices.Contains(device)) _devices.Add(device);
            if (_active == null) _active = device;
        }

        public static void DetachDevice(InputDevice device)
        {
            _devices.Remove(device);
            if (_active == device) _active = _devices.Count > 0 ? _devices[_devices.Count - 1] : null;
        }

        internal static void MadeActive(InputDevice device)
        {
            if (_devices.Contains(device)) _active = device;
        }

        static void EndFrame()
        {
            foreach (var device in _devices.ToArray()) device.EndFrame(Time.unscaledDeltaTime);
        }
    }
}
