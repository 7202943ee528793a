using System;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayerTests
    {
        static GrabObject Spawn(string prefab, PlayerCharacter p)
        {
            return PhotonNetwork.Instantiate(prefab, p.transform.position + p.transform.forward * 0.8f, Quaternion.identity).GetComponent<GrabObject>();
        }

        [Fact]
        public void ProbeModule()
        {
            TestGame.Boot();
            TestGame.Play("press 0 Interact", "click Play", "wait 1", "click StartMatch", "wait 14");
            var p = MultiplayerManager.instance.playerCharacters[0];
            var bat = Spawn("GrabObject_Battery", p);
            TestGame.Play("wait 0.2", "press 0 Interact", "wait 0.3");
            var core = ModuleManager.Instance.Modules.OfType<ModuleEnergyCore>().OrderBy(m => Vector3.Distance(m.transform.position, p.transform.position)).First();
            p.transform.position = core.transform.position - Vector3.forward * 1.5f;
            TestGame.Play("wait 0.3");
            Console.WriteLine("mod " + p.moduleInReach + " con " + p.constructableInReach + " grabbing " + p.grabbing);
            TestGame.Play("press 0 Info", "wait 0.3");
            Console.WriteLine(Start.Host.Screen());
            TestGame.Play("press 0 Interact", "wait 0.5");
            Console.WriteLine("stored " + bat.whatIsStoring + " grabbing " + p.grabbing + " powered " + core.isPowered);
            TestGame.Play("press 0 Drop", "wait 0.1");
            Console.WriteLine("decon " + core.IsDeconstructing);
            TestGame.Play("hold 0 Ping 0.2", "wait 0.3");
            var door = ModuleManager.Instance.Modules.OfType<ModuleDoor>().OrderBy(m => Vector3.Distance(m.transform.position, p.transform.position)).First();
            p.transform.position = door.transform.position - Vector3.forward * 1.5f;
            TestGame.Play("wait 0.3");
            Console.WriteLine("mod " + p.moduleInReach + " con " + p.constructableInReach + " decon " + door.IsDeconstructing + " CannotBe " + door.CannotBeDeconstructed);
            door.InQuarantine = true;
            TestGame.Play("press 0 Drop", "wait 0.1");
            Console.WriteLine("decon q " + door.IsDeconstructing);
            door.InQuarantine = false;
            TestGame.Play("wait 0.5", "press 0 Drop", "wait 0.1");
            Console.WriteLine("decon " + door.IsDeconstructing);
        }

        [Fact]
        public void ProbeTwo()
        {
            TestGame.Boot();
            TestGame.Play("press 0 Interact", "click Play", "wait 1", "press 1 Interact", "wait 0.5", "click StartMatch", "wait 14");
            Console.WriteLine("players " + MultiplayerManager.instance.playerCharacters.Count);
            var p = MultiplayerManager.instance.playerCharacters[0];
            var q = MultiplayerManager.instance.playerCharacters[1];
            Console.WriteLine("p " + p.transform.position + " q " + q.transform.position + " labels " + p.playerIdLabel.text + q.playerIdLabel.text + " group " + CameraManager.Instance.targetGroup.m_Targets.Count);
            var bat = Spawn("GrabObject_Battery", p);
            TestGame.Play("wait 0.2", "press 0 Interact", "wait 0.3");
            q.transform.position = p.transform.position + p.transform.forward * 1f;
            TestGame.Play("wait 0.3");
            Console.WriteLine("charInReach " + p.characterInReach + " hl " + q.outlineHighlight);
            TestGame.Play("press 0 Drop", "wait 0.3");
            Console.WriteLine("p grabbing " + p.grabbing + " q grabbing " + q.grabbing);
        }

        [Fact]
        public void ProbeFaint()
        {
            TestGame.Boot();
            TestGame.Play("press 0 Interact", "click Play", "wait 1", "click StartMatch", "wait 14");
            var p = MultiplayerManager.instance.playerCharacters[0];
            p.playerStamina.UpdateHunger(99, true);
            TestGame.Play("wait 4");
            Console.WriteLine("passed " + p.isPassedOut + " hungry " + p.charAnimator.GetBool("isHungry"));
            Console.WriteLine(Start.Host.Screen());
            TestGame.Play("wait 2");
            Console.WriteLine(Start.Host.Screen());
        }

        [Fact]
        public void ProbeDie()
        {
            TestGame.Boot();
            TestGame.Play("press 0 Interact", "click Play", "wait 1", "click StartMatch", "wait 14");
            var p = MultiplayerManager.instance.playerCharacters[0];
            p.playerStamina.UpdateDirt(100, false, true);
            TestGame.Play("wait 1");
            Console.WriteLine("dead " + p.dead + " active " + p.gameObject.activeSelf + " body " + GameObject.Find("GrabObject_PlayerDead(Clone)") + " fainted " + PlayerStatsManager.Instance.GetTracking(0, StatType.TimesFainted));
            TestGame.Play("wait 3");
            Console.WriteLine(Start.Host.Screen());
        }

        [Fact]
        public void ProbeCloudDogQuarantine()
        {
            TestGame.Boot();
            TestGame.Play("press 0 Interact", "click Play", "wait 1", "click StartMatch", "wait 14");
            var p = MultiplayerManager.instance.playerCharacters[0];
            var cloud = new GameObject("Cloud");
            cloud.tag = "Cloud";
            var bc = cloud.AddComponent<BoxCollider>(); bc.isTrigger = true; bc.size = Vector3.one * 2;
            var sc = cloud.AddComponent<SleepCloud>(); sc.room = p.GetCurrentRoom();
            cloud.transform.position = p.transform.position;
            float f0 = p.playerStamina.currentFatigue;
            TestGame.Play("wait 1");
            Console.WriteLine("fatigue " + f0 + " -> " + p.playerStamina.currentFatigue + " debuff " + p.debuffEffect.isPlaying);
            var dog = PhotonNetwork.Instantiate("Pet_Dog", p.transform.position + p.transform.forward * 1f, Quaternion.identity).GetComponent<Dog>();
            TestGame.Play("wait 0.3");
            Console.WriteLine("dog " + p.dogInReach + " hl " + dog.outlineHighlight);
            TestGame.Play("press 0 Interact", "wait 1");
            Console.WriteLine("petting " + p.isPetting + " dist " + Vector3.Distance(p.transform.position, dog.transform.position) + " happy " + dog.GetComponentInChildren<Animator>().GetBool("isHappy"));
            TestGame.Play("wait 3");
            Console.WriteLine("petting " + p.isPetting);
            p.photonView.RPC("SetQuarantine", RpcTarget.All, true);
            Console.WriteLine("q " + p.InQuarantine);
            TestGame.Play("wait 8");
            Console.WriteLine("q " + p.InQuarantine);
        }
    }
}
