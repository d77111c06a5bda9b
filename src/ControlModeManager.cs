using System;
using UnityEngine;
using InControl;
using VelveZo.Core;

public enum ControlMode
{
    KeyboardMouse,
    Controller
}

/// <summary>
/// Tracks whether the player last used the keyboard and mouse or a controller.
/// </summary>
public class ControlModeManager : SingletonBehaviour {
    private static ControlModeManager _main = null;
    private static bool _quitting = false;

    public static ControlModeManager main
    {
        get
        {
            // While quitting, the last manager is handed back instead of building a new one.
            if (_main == null && !_quitting)
            {
                getMain<ControlModeManager>(ref _main, true, true, false);
            }
            return _main;
        }
    }

    /// <summary>
    /// Fires on each later change of mode, not when a handler subscribes.
    /// </summary>
    public event Action<ControlMode> onModeChanged;

    ControlMode _controlMode = ControlMode.KeyboardMouse;
    Vector3 _lastMousePosition;

    public ControlMode controlMode
    {
        get
        {
            return _controlMode;
        }
    }

    void Start()
    {
        _lastMousePosition = Input.mousePosition;
    }

    void Update()
    {
        InputDevice device = InputManager.ActiveDevice;
        if (device.AnyButtonWasPressed || device.Direction.WasPressed)
        {
            SetMode(ControlMode.Controller);
        }
        else if (Input.anyKeyDown || Input.mousePosition != _lastMousePosition)
        {
            SetMode(ControlMode.KeyboardMouse);
        }
        _lastMousePosition = Input.mousePosition;
    }

    void SetMode(ControlMode mode)
    {
        if (mode != _controlMode)
        {
            _controlMode = mode;
            if (onModeChanged != null)
            {
                onModeChanged(mode);
            }
        }
    }

    void OnApplicationQuit()
    {
        _quitting = true;
    }
}
