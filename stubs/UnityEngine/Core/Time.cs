// Stand-in for Unity's Time (UnityEngine): clocks advanced by Engine.Step.
namespace UnityEngine
{
    public static class Time
    {
        internal static double _time, _unscaledTime, _realtime, _levelTime;
        static float _timeScale = 1f;

        public static float time => (float)_time;
        public static float unscaledTime => (float)_unscaledTime;
        public static float realtimeSinceStartup => (float)_realtime;
        public static float timeSinceLevelLoad => (float)_levelTime;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// This stub returns deltaTime unchanged. Unity smooths the value across frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static int frameCount { get; internal set; }
        public static int captureFramerate { get; set; }
        public static float timeScale { get => _timeScale; set => _timeScale = value < 0f ? 0f : value; }
        public static bool inFixedTimeStep { get; internal set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = Mathf.Min(dt, maximumDeltaTime) * _timeScale;
            _time += deltaTime;
            _levelTime += deltaTime;
            _unscaledTime += dt;
            _realtime += dt;
            // Here fixedTime simply follows time on every frame. Unity advances it in steps of
            // fixedDeltaTime.
            fixedTime = (float)_time;
        }

        internal static void Reset()
        {
            _time = _unscaledTime = _realtime = _levelTime = 0;
            deltaTime = unscaledDeltaTime = fixedTime = 0f;
            frameCount = 0;
            _timeScale = 1f;
            fixedDeltaTime = 0.02f;
            maximumDeltaTime = 1f / 3f;
            captureFramerate = 0;
        }
    }
}
