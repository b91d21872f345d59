using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BAT.Host
{
    /// <summary>
    /// Does the engine's part: data paths, scene and prefab recipes, the first scene, the frame loop,
    /// and the typed commands that stand in for the screen and the finger.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var dataPath = Environment.GetEnvironmentVariable("BAT_DATA_PATH");
            LoadingScene.Online = Environment.GetEnvironmentVariable("BAT_ONLINE") == "1";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    dataPath = args[i + 1];
                }
                LoadingScene.Online |= args[i] == "--online";
            }
            if (string.IsNullOrEmpty(dataPath))
            {
                dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BAT");
            }
            Start(dataPath);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!Commands.Run(line))
                {
                    break;
                }
            }
            Engine.Quit();
        }

        /// <summary>
        /// Sets the data folder, registers the recipes and loads the first scene.
        /// </summary>
        public static void Start(string dataPath)
        {
            Directory.CreateDirectory(dataPath);
            Application.persistentDataPath = dataPath;
            Scenes.Register();
            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("scene loaded: " + scene.name);
            SceneManager.LoadScene(Scenes.First);
            Engine.Run(Commands.SettleSeconds);
        }
    }
}
