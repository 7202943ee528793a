using System;
using System.IO;
using Photon.Pun;
using Start;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Boots the host as the program does: a fresh data folder unless one is given.
    /// </summary>
    public static class TestGame
    {
        /// <summary>The lobby script from the main menu to a running solo match (pad 0).</summary>
        public static readonly string[] SoloLobby = { "press 0 Interact", "click Play", "wait 1", "click StartMatch", "wait 12" };

        public static PlayerCharacter P1 { get { return MultiplayerManager.instance.playerCharacters[0]; } }

        public static string Boot(string dataPath = null)
        {
            dataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            UnityEngine.Random.InitState(1);
            Host.Boot(dataPath);
            return dataPath;
        }

        /// <summary>Boots with these achievements reported and opens the lobby with pad 0.</summary>
        public static void OpenLobby(params string[] achievements)
        {
            Boot();
            foreach (string id in achievements)
                AchievementsManager.Instance.ReportAchievement(id);
            // Each scene's AchievementsManager reads the saved progress.
            AchievementsManager.Instance.SaveJsonFile();
            Play("press 0 Interact", "click Play", "wait 1");
        }

        public static void StartSoloMatch(params string[] achievements)
        {
            OpenLobby(achievements);
            Play("click StartMatch", "wait 12");
        }

        /// <summary>Boots and plays the lobby script up to a running match of pads 0 and 1.</summary>
        public static void StartDuoMatch()
        {
            Boot();
            Play("press 0 Interact", "click Play", "wait 1", "press 1 Interact", "wait 0.5", "click StartMatch", "wait 14");
        }

        /// <summary>Collects what the game logs from its making until it is disposed; ToString gives it.</summary>
        public sealed class Log : IDisposable
        {
            readonly StringWriter text = new StringWriter();
            readonly TextWriter console = Console.Out;

            public Log() { Console.SetOut(text); }
            public void Dispose() { Console.SetOut(console); }
            public override string ToString() { return text.ToString(); }
        }

        /// <summary>Runs script lines through the host.</summary>
        public static void Play(params string[] lines)
        {
            foreach (string line in lines)
                Host.Run(line);
        }

        /// <summary>A new item just in front of player 0.</summary>
        public static GrabObject SpawnInFront(string prefab)
        {
            return PhotonNetwork.Instantiate(prefab, P1.transform.position + P1.transform.forward * 0.8f, Quaternion.identity).GetComponent<GrabObject>();
        }

        /// <summary>Player 0 picks up a new item.</summary>
        public static GrabObject GrabNew(string prefab)
        {
            GrabObject item = SpawnInFront(prefab);
            Play("wait 0.2", "press 0 Interact", "wait 0.3");
            return item;
        }

        /// <summary>A room object from the prefab at the position.</summary>
        public static T Spawn<T>(string prefab, Vector3 position)
        {
            return PhotonNetwork.InstantiateSceneObject(prefab, position, Quaternion.identity).GetComponent<T>();
        }

        /// <summary>A new item stored in the module (a battery in a room core powers the room).</summary>
        public static void Store(Module module, string item)
        {
            var grab = Spawn<GrabObject>(item, module.transform.position);
            module.photonView.RPC("StoreItem", RpcTarget.All, grab.photonView.ViewID);
        }

        /// <summary>Stands player 0 just south of the target, facing it.</summary>
        public static void StandAt(Component target)
        {
            P1.transform.position = target.transform.position - Vector3.forward * 1.2f;
            P1.transform.rotation = Quaternion.identity;
            Play("wait 0.3");
        }
    }
}
