// Stand-in for UnityEngine.Screen and Resolution (Unity engine): a 1920x1080 display whose window size and mode are kept as set.
namespace UnityEngine
{
    /// <summary>A display mode.</summary>
    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }

        public int refreshRate { get; set; }

        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    /// <summary>The window: size and full-screen flag kept as set; a 1920x1080 display offering three modes.</summary>
    public static class Screen
    {
        private static readonly Resolution[] s_modes =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 }
        };

        public static int width { get; private set; } = 1920;

        public static int height { get; private set; } = 1080;

        public static bool fullScreen { get; set; } = true;

        public static Resolution currentResolution => s_modes[s_modes.Length - 1];

        public static Resolution[] resolutions => (Resolution[])s_modes.Clone();

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }
}
