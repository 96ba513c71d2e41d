// Stand-in for UnityEngine.Application and RuntimePlatform (Unity engine): paths beside the running program, the quit request, player settings.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>Platforms the scripts test for (Unity's values).</summary>
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        PSP2 = 18,
        PS4 = 25,
        PSM = 26,
        XboxOne = 27,
        Switch = 32
    }

    /// <summary>The running player: data paths, platform and quitting.</summary>
    public static class Application
    {
        private static string Home => AppContext.BaseDirectory.TrimEnd('/', '\\');

        /// <summary>Assets/ beside the running program.</summary>
        public static string dataPath => Home + "/Assets";

        public static string streamingAssetsPath => dataPath + "/StreamingAssets";

        /// <summary>PERSISTENT_DATA_PATH when set, else persistent/ beside the program; created on first use.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                path = string.IsNullOrEmpty(path) ? Home + "/persistent" : path;
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static bool isPlaying => true;

        public static bool isEditor => false;

        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;

        public static string version => "1.0";

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Asks the frame loop to stop after the current frame.</summary>
        public static void Quit() => Engine.QuitRequested = true;

        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }
}
