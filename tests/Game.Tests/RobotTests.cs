using System;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RobotTests
    {
        static PlayerCharacter Solo()
        {
            TestGame.Boot();
            TestGame.Play("press 0 Interact", "click Play", "wait 1", "click StartMatch", "wait 14");
            var p = MultiplayerManager.instance.playerCharacters[0];
            var core = p.GetCurrentRoom().roomCore;
            var battery = PhotonNetwork.InstantiateSceneObject("GrabObject_Battery", core.transform.position, Quaternion.identity);
            core.photonView.RPC("StoreItem", RpcTarget.All, battery.GetComponent<PhotonView>().ViewID);
            Place<ModuleFaucet>("Workstation_PorchSink", new Vector3(11, 0, 11));
            return p;
        }

        static T Place<T>(string prefab, Vector3 position)
        {
            return PhotonNetwork.InstantiateSceneObject(prefab, position, Quaternion.identity).GetComponent<T>();
        }

        static Floomba Robot(string dock)
        {
            var home = Place<ModuleFlobotics>(dock, new Vector3(18, 0, 12));
            TestGame.Play("wait 0.5");
            return home.floomba;
        }

        static void Log(Floomba f)
        {
            Console.WriteLine("t " + Time.time + " state " + f.stateMachine.currentState + " pos " + f.transform.position + " e " + f.currentEnergy + " grab " + f.grabbing + " tgt " + f.targetGrabobject + " mod " + f.targetModule + " chr " + f.targetCharacter);
        }

        [Fact]
        public void ProbeEnergy()
        {
            var p = Solo();
            var f = Robot("Workstation_FloombaWater");
            Console.WriteLine("home " + f.homeBase + " dock " + ((ModuleFlobotics)f.homeBase).floomba + " powered " + f.homeBase.isPowered + " ms " + ModuleFaucet.Instance.currentRoom + " entrance " + RoomManager.Instance.entranceRoom + " p " + p.GetCurrentRoom());
            f.currentEnergy = 1;
            f.transform.position = new Vector3(13, 0, 16);
            for (int i = 0; i < 8; i++) { TestGame.Play("wait 0.5"); Log(f); Console.WriteLine("balloon " + f.tooltipBalloon.isShowing + " " + f.tooltipBalloon.currentId + " rech " + f.IsRecharging); }
            TestGame.Play("wait 10"); Log(f); Console.WriteLine("balloon " + f.tooltipBalloon.isShowing + " " + f.tooltipBalloon.currentId + " rech " + f.IsRecharging);
        }

        [Fact]
        public void ProbeCleaner()
        {
            var p = Solo();
            var table = Place<ModuleTable>("Workstation_Table", new Vector3(18, 0, 18));
            var bucket = Place<Bucket>("GrabObject_Bucket", new Vector3(12, 0, 17));
            TestGame.Play("wait 0.2");
            table.photonView.RPC("CleanRPC", RpcTarget.All, false);
            var f = Robot("Workstation_FloombaWater");
            for (int i = 0; i < 30; i++) { TestGame.Play("wait 0.5"); Log(f); Console.WriteLine(" bucket full " + bucket.isFull + " stored " + bucket.whatIsStoring + " table dirty " + table.IsDirty); }
        }

        [Fact]
        public void ProbeFood()
        {
            var p = Solo();
            var table = Place<ModuleTable>("Workstation_Table", new Vector3(18, 0, 18));
            var food = Place<Fruit>("GrabObject_Chicken", new Vector3(18, 0, 18));
            TestGame.Play("wait 0.2");
            table.photonView.RPC("StoreItem", RpcTarget.All, food.photonView.ViewID);
            p.playerStamina.UpdateHunger(50, true);
            var f = Robot("Workstation_FloombaFood");
            for (int i = 0; i < 20; i++) { TestGame.Play("wait 0.5"); Log(f); Console.WriteLine(" hunger " + p.playerStamina.currentHunger + " dist " + Vector3.Distance(f.transform.position, p.transform.position)); }
        }

        [Fact]
        public void ProbeDog()
        {
            TestGame.Boot();
            TestGame.Play("press 0 Interact", "click Play", "wait 1", "click StartMatch", "wait 40");
            var p = MultiplayerManager.instance.playerCharacters[0];
            var box = UnityEngine.Object.FindObjectOfType<ConstructionBox>();
            Console.WriteLine("box " + box + " at " + box.transform.position + " player " + p.transform.position + " room " + p.GetCurrentRoom());
            box.photonView.RPC("Build", RpcTarget.All, p.transform.position + new Vector3(3, 0, 0), 0f);
            TestGame.Play("wait 2");
            var dog = UnityEngine.Object.FindObjectOfType<Dog>();
            Console.WriteLine("dog " + dog + " at " + dog.transform.position + " pets " + Pet.pets.Count);
            p.transform.position = dog.transform.position + new Vector3(-1.5f, 0, 0);
            p.transform.rotation = Quaternion.LookRotation(Vector3.right);
            TestGame.Play("wait 0.2");
            Console.WriteLine("dogInReach " + p.dogInReach + " hl " + dog.outlineHighlight);
            TestGame.Play("press 0 Interact", "wait 1");
            Console.WriteLine("petting " + p.isPetting + " happy " + dog.GetComponentInChildren<Animator>().GetBool("isHappy"));
            dog.currentEnergy = 0.5f;
            TestGame.Play("wait 10");
            Console.WriteLine("resting " + dog.isResting + " at " + dog.transform.position);
            Console.WriteLine(Start.Host.Screen());
        }
    }
}
