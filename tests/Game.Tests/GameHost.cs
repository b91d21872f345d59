using System;
using System.IO;
using BAT.Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BAT.Tests
{
    /// <summary>
    /// Starts the game as the host does, in a fresh data folder.
    /// </summary>
    public static class GameHost
    {
        public static string Start()
        {
            Engine.Reset();
            var dataPath = Path.Combine(Path.GetTempPath(), "bat-tests", Guid.NewGuid().ToString("N"));
            Program.Start(dataPath);
            return dataPath;
        }
    }
}
