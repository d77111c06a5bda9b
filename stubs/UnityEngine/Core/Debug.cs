// Stand-in for Unity's Debug, LogType, Application and PlayerPrefs (UnityEngine): one console line per log, settings from env vars or Engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        static bool _inCallback;
        static readonly bool _traces = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_STACKTRACES"));

        public static bool isDebugBuild => Engine.DebugBuild;
        public static bool developerConsoleVisible { get; set; }

        static string Str(object message) => message == null ? "Null" : message.ToString();
        static string Fmt(string format, object[] args) => string.Format(CultureInfo.InvariantCulture, format, args);

        public static void Log(object message) => Write(LogType.Log, Str(message), "");
        /// <summary>
        /// The context is dropped here and in every overload that takes one, LogException included;
        /// in Unity it links the console entry to that object.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Write(LogType.Warning, Str(message), "");
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Write(LogType.Error, Str(message), "");
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogFormat(string format, params object[] args) => Log(Fmt(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Log(Fmt(format, args));
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(Fmt(format, args));
        public static void LogWarningFormat(Object context, string format, params object[] args) => LogWarning(Fmt(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(Fmt(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => LogError(Fmt(format, args));
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context) =>
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", exception);
        /// <summary>
        /// DrawLine and DrawRay do nothing here; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }

        static void Write(LogType type, string text, string stackTrace, Exception e = null)
        {
            string prefix = type == LogType.Error || type == LogType.Assert ? "Error: " : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "";
            Console.Out.WriteLine(prefix + (_traces && e != null ? e.ToString() : text));
            if (_inCallback) return;
            _inCallback = true;
            try { Application.RaiseLog(text, stackTrace, type); }
            catch (Exception) { }
            finally { _inCallback = false; }
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
        internal static void ResetEvents() => logMessageReceived = null;

        static string Ensure(string dir) { Directory.CreateDirectory(dir); return dir; }
        static string StandInRoot => Path.Combine(Path.GetTempPath(), "UnityStandIn", productName);

        public static string persistentDataPath =>
            Ensure(Engine.PersistentDataPath ?? Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(StandInRoot, "persistent"));
        public static string temporaryCachePath => Ensure(Path.Combine(StandInRoot, "cache"));
        /// <summary>
        /// This is the program's base directory; a Unity player gives its data folder, and the
        /// editor gives the project's Assets folder.
        /// </summary>
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        /// <summary>
        /// isPlaying and isEditor are fixed, as are the product, company, identifier and engine
        /// version strings below; Unity reports the real state and settings.
        /// </summary>
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static RuntimePlatform platform => Engine.Platform;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static NetworkReachability internetReachability => Engine.InternetReachability;
        public static string version => Environment.GetEnvironmentVariable("UNITY_APP_VERSION") ?? "1.0";
        public static string productName => "Game";
        public static string companyName => "Company";
        public static string identifier => "com.company.game";
        public static string unityVersion => "2018.4.0f1";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>
        /// Always English here; Unity reports the device's language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;

        /// <summary>
        /// Only logs the address; Unity asks the system to open it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        public static void Quit() => Engine.QuitRequested = true;
    }

    // Kept in PlayerPrefs.json under persistentDataPath; written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> _prefs;
        static string _loadedFrom;

        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Prefs
        {
            get
            {
                string file = File;
                if (_prefs != null && _loadedFrom == file) return _prefs;
                _loadedFrom = file;
                _prefs = System.IO.File.Exists(file)
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(file)) ?? new Dictionary<string, object>()
                    : new Dictionary<string, object>();
                return _prefs;
            }
        }

        internal static void Unload() { _prefs = null; _loadedFrom = null; }

        static void Set(string key, object value) { Prefs[key] = value; Save(); }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, (double)value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is long l ? (int)l : v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Prefs.TryGetValue(key, out var v) && v is double d ? (float)d : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
        public static void DeleteAll() { Prefs.Clear(); Save(); }
        public static void Save() => System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(Prefs, Formatting.Indented));
    }
}
