// Stand-in for UnityEngine's Screen: a settable virtual screen size (default 1280x720), nothing is shown.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; set; }
        public static bool showCursor { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            SetResolution(1280, 720, false);
            showCursor = true;
        }

        static Screen() { Reset(); }
    }
}
