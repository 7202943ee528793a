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

        /// <summary>Boots and plays the lobby script up to a running solo match (pad 0).</summary>
        public static void StartSoloMatch()
        {
            Boot();
            Play("press 0 Interact", "click Play", "wait 1", "click StartMatch", "wait 14");
        }

        /// <summary>Runs script lines through the host.</summary>
        public static void Play(params string[] lines)
        {
            foreach (string line in lines)
                Host.Run(line);
        }
    }
}
