// Stand-in for Unity's Screen and Resolution (UnityEngine): a 1920x1080 display at 96 dpi that SetResolution changes.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        static Resolution _current;
        static Resolution[] _resolutions;

        static Screen() { Defaults(); Engine.Resetting += Defaults; }

        public static int width { get; private set; }
        public static int height { get; private set; }
        public static float dpi { get; private set; }
        public static bool fullScreen { get; set; }
        public static Resolution currentResolution => _current;
        public static Resolution[] resolutions => (Resolution[])_resolutions.Clone();

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            // The change applies at once in this stub, where Unity switches resolution only when
            // the current frame ends.
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
            _current = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate };
        }

        // --- Stand-in only (Engine.Reset restores the defaults).
        public static void SetDpi(float value) { dpi = value; }
        public static void SetResolutions(params Resolution[] value) { _resolutions = value; }

        static void Defaults()
        {
            SetResolution(1920, 1080, true, 60);
            dpi = 96f;
            _resolutions = new[] { new Resolution { width = 1280, height = 720, refreshRate = 60 }, _current };
        }
    }
}
