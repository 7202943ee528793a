using System;
using System.Linq;
using Photon.Pun;
using Start;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class PestTests
    {
        readonly ITestOutputHelper output;
        public PestTests(ITestOutputHelper output) { this.output = output; }

        static void StartSoloMatch()
        {
            TestGame.Boot();
            TestGame.Play("press 0 Interact", "click Play", "wait 1", "click StartMatch", "wait 12");
        }

        [Fact]
        public void Scratch()
        {
            StartSoloMatch();
            var player = MultiplayerManager.instance.playerCharacters[0];
            ShipRoom room = player.GetCurrentRoom();
            output.WriteLine("room " + room.name + " cells " + room.dirtGrid.Count + " pos " + player.transform.position);
            foreach (var r in RoomManager.Instance.Rooms)
                output.WriteLine(r.name + " " + r.centeredPosition + " doors " + r.spaceshipDoors.Count + " core " + (r.roomCore != null) + " dirty " + r.IsDirty);
            room.RandomizeDirt(3);
            TestGame.Play("wait 1");
            output.WriteLine("dirty " + room.IsDirty + " cells " + room.DirtPositions().Count);
            SpawnManager.Instance.StartCoroutine(SpawnManager.Instance.SpawnEgg(room, false, true));
            TestGame.Play("wait 1");
            output.WriteLine("eggs " + UnityEngine.Object.FindObjectsOfType<Egg>().Length);
            TestGame.Play("wait 25");
            output.WriteLine("aliens " + SpawnManager.Instance.Enemies.Count);
            for (int i = 0; i < 20; i++)
            {
                TestGame.Play("wait 1");
                foreach (var e in SpawnManager.Instance.Enemies)
                    output.WriteLine(i + " " + e.transform.position + " target " + (e.TargetModule ? e.TargetModule.name : "-") + " stun " + e.Vulnerable.isStunned);
            }
        }
    }
}
