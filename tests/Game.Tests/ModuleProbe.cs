using System.Linq;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ModuleProbe
    {
        [Fact]
        public void Probe()
        {
            var lines = System.IO.File.ReadAllLines("/tmp/m7/probe.txt");
            TestGame.Boot();
            foreach (var l in lines)
            {
                TestGame.Play(l);
                var p = MultiplayerManager.instance.playerCharacters.FirstOrDefault();
                if (p == null) continue;
                string items = string.Join(" ", Object.FindObjectsOfType<GrabObject>().Select(g => g.ObjectId + g.transform.position));
                System.Console.WriteLine("PRB " + l + " | p " + p.transform.position + " fwd " + p.transform.forward + " grab " + p.grabbing + " reach " + p.moduleInReach + " obj " + p.objectInReach + " | " + items);
            }
            System.Console.WriteLine(Host.Screen());
        }
    }
}
