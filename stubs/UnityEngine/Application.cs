// Stand-in for UnityEngine.Application (Unity engine): data paths, the project's version and names, platform of this machine.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string persistent;

        /// <summary>The copied Assets folder beside the program.</summary>
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Assets");

        /// <summary>Where saved data goes; the host or a test sets it (the setter is stand-in only).</summary>
        public static string persistentDataPath
        {
            get
            {
                if (persistent == null)
                {
                    persistent = Path.Combine(AppContext.BaseDirectory, "PersistentData");
                }
                Directory.CreateDirectory(persistent);
                return persistent;
            }
            set { persistent = value; }
        }

        public static string version => "1.0.0";

        public static string productName => "BAT";

        public static string identifier => "com.bat.game";

        public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
            : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
    }
}
