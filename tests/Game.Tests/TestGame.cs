using System;
using System.IO;
using Start;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Boots the host as the program does: a fresh data folder unless one is given.
    /// </summary>
    public static class TestGame
    {
        public static string Boot(string dataPath = null)
        {
            dataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            UnityEngine.Random.InitState(1);
            Host.Boot(dataPath);
            return dataPath;
        }

        /// <summary>Runs script lines through the host.</summary>
        public static void Play(params string[] lines)
        {
            foreach (string line in lines)
                Host.Run(line);
        }
    }
}
