using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Saving an setting for a toggle
/// </summary>
public class SettingToggle : MonoBehaviour
{
    /// <summary>
    /// Saves all the on and off setting toggles
    /// </summary>
    public class SettingSaver
    {
        /// <summary>
        /// Kept only in memory. The Toggle component below uses PlayerPrefs, not this store.
        /// </summary>
        Dictionary<string, bool> _settings = new Dictionary<string, bool>();

        static SettingSaver _main = null;
        /// <summary>
        /// Created lazily on first access, with no locking.
        /// </summary>
        public static SettingSaver main
        {
            get
            {
                if (_main == null)
                {
                    _main = new SettingSaver();
                }

                return _main;
            }
        }

        /// <summary>
        /// Save the dictionary to json
        /// </summary>
        /// <returns>Returns the json of all toggles</returns>
        public string SaveStateToJSON()
        {
            return MiniJSON.Json.Serialize(_settings);
        }

        /// <summary>
        /// Load from JSON
        /// </summary>
        /// <param name="json">Json to load from</param>
        public void LoadStateFromJSON(string json)
        {
            Dictionary<string, object> obj = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;

            // Goes through and adds all the settings to current
            if (obj != null)
            {
                foreach (string key in obj.Keys)
                {
                    // Add throws if a key is already present, so ResetState must run before
                    // loading over existing settings.
                    _settings.Add(key, (bool)obj[key]);
                }
            }
        }

        public void ResetState()
        {
            _settings.Clear();
        }
        /// <summary>
        /// Sets a setting
        /// </summary>
        /// <param name="setting">Name of setting</param>
        /// <param name="state">If it's on or off</param>
        public void SetSetting(string setting, bool state)
        {
            if (!_settings.ContainsKey(setting))
            {
                _settings.Add(setting, state);
            }

            _settings[setting] = state;
        }

        /// <summary>
        /// Get a setting's state
        /// </summary>
        /// <param name="setting">Name of setting</param>
        /// <param name="def">Default state if not found</param>
        /// <returns>True if the setting is on</returns>
        public bool GetSetting(string setting, bool def)
        {
            // The first read stores its default. Later reads return that stored value even if they
            // pass a different default.
            if (!_settings.ContainsKey(setting))
            {
                _settings.Add(setting, def);
            }

            return _settings[setting];
        }
    }

    public bool defaultState;
    /// <summary>
    /// Used as the PlayerPrefs key, so two toggles with the same name share one value.
    /// </summary>
    public string settingName = string.Empty;

    private void Start()
    {
        if (GetComponent<Toggle>() != null)
        {
            // Any stored value above 0 counts as on.
            GetComponent<Toggle>().isOn = PlayerPrefs.GetInt(settingName, defaultState ? 1 : 0) > 0;
        }
    }

    public void SetSetting(bool on)
    {
        PlayerPrefs.SetInt(settingName, (on ? 1 : 0));
    }
}
