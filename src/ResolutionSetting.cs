/*
 * Drives a resolution slider. On enable it builds a list from Screen.resolutions, adding 1280 x
 * 720 when no entry has height 720. It then finds the index that matches the current screen
 * resolution or, failing that, the one saved in PlayerPrefs, and sets the slider's range and value
 * from it. Moving the slider calls SetSetting, which copies the chosen entry into the pending
 * width, height and refresh fields and shows the apply prompt only while they differ from the
 * screen. ApplySetting changes the screen resolution when needed and stores the pending values in
 * PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using InControl;
using UnityEngine.UI;

/// <summary>
/// Changes the resolution for the window
/// </summary>
public class ResolutionSetting : MonoBehaviour
{
    public Text resolutionText;
    public Text applyText;

    /// <summary>
    /// Taken from this GameObject in Awake and stays null when there is no Slider;
    /// InitializeResolutions writes its range and value.
    /// </summary>
    Slider _slider;

    /// <summary>
    /// Pending resolution: seeded from the screen in InitializeResolutions, replaced by the
    /// slider's entry in SetSetting, and applied and saved by ApplySetting.
    /// </summary>
    int _currentWidth = 1920, _currentHeight = 1080, _currentRefresh = 60;

    /// <summary>
    /// Index into _resolutions of the pending entry, or -1 when neither the screen nor the saved
    /// resolution matches any entry.
    /// </summary>
    int _currentResIndex = -1;

    List<Resolution> _resolutions = new List<Resolution>();

    private void Awake()
    {
        if (GetComponent<Slider>() != null)
        {
            _slider = GetComponent<Slider>();
        }

        // Sets the prompt wording once for the present mode, since the subscription in OnEnable
        // only reports later changes.
        OnControlModeUpdate(ControlModeManager.main.controlMode);
    }

    void OnEnable()
    {
        InitializeResolutions();

        ControlModeManager.main.onModeChanged += OnControlModeUpdate;
    }

    void OnDisable()
    {
        ControlModeManager.main.onModeChanged -= OnControlModeUpdate;
    }

    void OnControlModeUpdate(ControlMode newMode)
    {
        if (newMode == ControlMode.Controller)
        {
            applyText.text = "Press A to apply";
        }
        else
        {
            applyText.text = "Click or ENTER to apply";
        }
    }

    public void InitializeResolutions()
    {
        _currentHeight = Screen.currentResolution.height;
        _currentWidth = Screen.currentResolution.width;
        _currentRefresh = Screen.currentResolution.refreshRate;
        // Add all the supported resolutions
        _resolutions = new List<Resolution>(Screen.resolutions);

        // The added entry leaves refreshRate at its default of zero, so it only matches a screen
        // or saved refresh of 0.
        if (!_resolutions.Exists((r) => r.height == 720))
        {
            _resolutions.Add(new Resolution
            {
                height = 720,
                width = 1280,
            });
        }

        // Find the current supported resolution
        _currentResIndex = -1;

        foreach (var res in _resolutions)
        {
            // When several entries match, the last one wins because the loop keeps overwriting the
            // index.
            if (res.height == _currentHeight && res.width == _currentWidth && res.refreshRate == _currentRefresh)
            {
                _currentResIndex = _resolutions.IndexOf(res);
            }
        }

        // Falls back to the resolution last stored by ApplySetting; keys missing from PlayerPrefs
        // read as 0, which matches no listed entry with a real size.
        if (_currentResIndex == -1)
        {
            foreach (var res in _resolutions)
            {
                if (res.height == PlayerPrefs.GetInt("resolution_height", 0) && res.width == PlayerPrefs.GetInt("resolution_width", 0) && res.refreshRate == PlayerPrefs.GetInt("resolution_refresh", 0))
                {
                    _currentResIndex = _resolutions.IndexOf(res);
                }
            }
        }

        _slider.minValue = 0;
        _slider.maxValue = _resolutions.Count - 1;
        // Clamp turns an unmatched -1 into the first entry, e.g. with 5 entries the range is 0 to
        // 4 and -1 becomes 0.
        _slider.value = Mathf.Clamp(_currentResIndex, _slider.minValue, _slider.maxValue);
        UpdateText();
    }

    void UpdateText()
    {
        resolutionText.text = _currentWidth + " x " + _currentHeight;
    }

    public void SetSetting(float sliderValue)
    {
        // Guards the indexing below when no resolutions are loaded.
        if (_resolutions.Count == 0)
        {
            return;
        }

        // The float is truncated, e.g. 2.7 selects entry 2; the range set in InitializeResolutions
        // keeps slider values inside the list.
        _currentResIndex = (int)sliderValue;

        var res = _resolutions[_currentResIndex];
        
        _currentHeight = res.height;
        _currentWidth = res.width;
        _currentRefresh = res.refreshRate;

        UpdateText();

        // Only show apply text if new resolution is different from current
        if (_currentHeight != Screen.currentResolution.height || _currentWidth != Screen.currentResolution.width || _currentRefresh != Screen.currentResolution.refreshRate)
        {
            applyText.gameObject.SetActive(true);
        }
        else
        {
            applyText.gameObject.SetActive(false);
        }
    }

    public void SetSettingCurrent()
    {
        // Reuses the slider's present position, for callers that have no value to pass.
        SetSetting(_slider.value);
    }

    public void ApplySetting()
    {
        // Try to apply new resolution only if it is different from current resolution
        if (_currentHeight != Screen.currentResolution.height || _currentWidth != Screen.currentResolution.width || _currentRefresh != Screen.currentResolution.refreshRate)
        {
            foreach (CanvasScaler scale in FindObjectsOfType<CanvasScaler>())
            {
                scale.enabled = false;
            }

            // Keeps the present full-screen mode and requests the pending refresh rate.
            Screen.SetResolution(_currentWidth, _currentHeight, Screen.fullScreen, _currentRefresh);

            foreach (CanvasScaler scale in FindObjectsOfType<CanvasScaler>())
            {
                scale.enabled = true;
            }
        }

        // Saved even when nothing changed, so InitializeResolutions can still find this entry
        // later if the screen reports another resolution.
        PlayerPrefs.SetInt("resolution_width", _currentWidth);
        PlayerPrefs.SetInt("resolution_height", _currentHeight);
        PlayerPrefs.SetInt("resolution_refresh", _currentRefresh);
    }
}
