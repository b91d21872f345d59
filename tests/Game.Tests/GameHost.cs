using System;
using System.IO;
using BAT.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BAT.Tests
{
    /// <summary>
    /// Starts the game as the host does, in a fresh data folder, and taps as the host's commands do.
    /// </summary>
    public static class GameHost
    {
        /// <summary>
        /// From the splash to the config selection, in a fresh data folder; returns the folder.
        /// </summary>
        public static string Start()
        {
            return Restart(Path.Combine(Path.GetTempPath(), "bat-tests", Guid.NewGuid().ToString("N")));
        }

        /// <summary>
        /// Starts again on the same data folder, as a second run of the host does.
        /// </summary>
        public static string Restart(string dataPath)
        {
            Engine.Reset();
            Program.Start(dataPath);
            return dataPath;
        }

        /// <summary>
        /// A new player who skips the tutorial, up to the menu.
        /// </summary>
        public static string StartToMenu()
        {
            var dataPath = Start();
            Tap("SkipTutorialToggle");
            Tap("CloseButton");
            AssertScene("menuScene");
            return dataPath;
        }

        public static void Tap(string path)
        {
            Assert.Null(Commands.Tap(path));
            Engine.Run(Commands.SettleSeconds);
        }

        public static void Type(string path, string text)
        {
            Assert.Null(Commands.Type(path, text));
            Engine.Run(Commands.SettleSeconds);
        }

        public static void AssertScene(string name)
        {
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == name, 30f), "scene " + name + ", not " + SceneManager.GetActiveScene().name);
            Engine.Run(Commands.SettleSeconds);
        }
    }
}
