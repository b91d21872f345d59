// Stand-in for UnityEngine.Application (Unity engine): data paths, version from the project settings, platform of this machine.
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Application
    {
        private static string persistent;
        private static JObject settings;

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

        /// <summary>From Assets/Resources/ProjectSettings.json ("version"), else 1.0.0.</summary>
        public static string version => Setting("version", "1.0.0");

        public static string productName => Setting("productName", "BAT");

        public static string identifier => Setting("identifier", "com.bat.game");

        public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
            : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        private static string Setting(string key, string fallback)
        {
            if (settings == null)
            {
                string file = Path.Combine(dataPath, "Resources", "ProjectSettings.json");
                settings = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
            }
            return (string)settings[key] ?? fallback;
        }
    }
}
