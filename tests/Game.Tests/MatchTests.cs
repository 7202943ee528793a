using System;
using System.Linq;
using Photon.Pun;
using Photon.Realtime;
using SelvoVik.OutOfSpace.UI;
using Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class MatchTests
    {
        static void Solo()
        {
            TestGame.Boot();
            TestGame.Play("press 0 Interact", "click Play", "wait 1", "click StartMatch", "wait 14");
        }

        static void PowerRoom(ShipRoom room)
        {
            var battery = PhotonNetwork.Instantiate("GrabObject_Battery", room.roomCore.transform.position, Quaternion.identity);
            room.roomCore.photonView.RPC("StoreItem", RpcTarget.All, battery.GetComponent<PhotonView>().ViewID);
        }

        [Fact]
        public void ProbeWin()
        {
            Solo();
            foreach (var r in RoomManager.Instance.Rooms) PowerRoom(r);
            TestGame.Play("wait 0.5");
            Console.WriteLine("on " + RoomManager.Instance.RoomOnCount + " paused " + LoopManager.Instance.GamePaused);
            Console.WriteLine(Host.Screen());
            TestGame.Play("press 0 Interact", "wait 0.5");
            Console.WriteLine(Host.Screen());
            TestGame.Play("wait 10");
            Console.WriteLine(Host.Screen());
            TestGame.Play("press 0 Interact", "wait 2");
            Console.WriteLine((UnityEngine.Object.FindObjectOfType<MainMenu>() != null) + Host.Screen());
        }

        [Fact]
        public void ProbeLose()
        {
            Solo();
            MultiplayerManager.instance.playerCharacters[0].playerStamina.UpdateHunger(100);
            TestGame.Play("wait 1");
            Console.WriteLine("over " + LoopManager.Instance.gameOver + " " + UIManager.Instance.IsUIActive<GameOverUI>());
            TestGame.Play("wait 1.5");
            Console.WriteLine("over " + LoopManager.Instance.gameOver + " " + UIManager.Instance.IsUIActive<GameOverUI>());
            Console.WriteLine(Host.Screen());
        }

        [Fact]
        public void ProbePause()
        {
            Solo();
            TestGame.Play("key Escape", "wait 0.2");
            Console.WriteLine("paused " + LoopManager.Instance.GamePaused + " " + UIManager.Instance.IsUIActive<PauseUI>());
            TestGame.Play("key Escape", "wait 0.2");
            Console.WriteLine("paused " + LoopManager.Instance.GamePaused + " " + UIManager.Instance.IsUIActive<PauseUI>());
            TestGame.Play("press 0 7", "wait 0.2");
            Console.WriteLine("paused " + LoopManager.Instance.GamePaused + " " + UIManager.Instance.IsUIActive<PauseUI>());
            TestGame.Play("press 0 Start", "wait 0.2");
            Console.WriteLine("paused " + LoopManager.Instance.GamePaused + " " + UIManager.Instance.IsUIActive<PauseUI>());
        }

        [Fact]
        public void ProbeDisconnect()
        {
            Solo();
            LoopManager.Instance.OnDisconnected(DisconnectCause.ClientTimeout);
            TestGame.Play("wait 1");
            Console.WriteLine(Host.Screen());
            TestGame.Play("click OK", "wait 1");
            Console.WriteLine((UnityEngine.Object.FindObjectOfType<MainMenu>() != null) + " " + MultiplayerManager.instance.LocalPlayerDatas.Count);
        }

        [Fact]
        public void ProbePush()
        {
            Solo();
            TestGame.Play("wait 40");
            var entrance = RoomManager.Instance.entranceRoom;
            var d = entrance.DistanceFromOtherRooms();
            foreach (var r in RoomManager.Instance.Rooms.Where(r => d[r] >= 2)) PowerRoom(r);
            TestGame.Play("wait 2");
            Console.WriteLine("push " + LoopManager.Instance.pushBackForce);
            RoomManager.Instance.RoomOpened(entrance);
            TestGame.Play("wait 2");
            foreach (var r in RoomManager.Instance.Rooms)
                Console.WriteLine(r.name + " d " + d[r] + " inactive " + r.inactive + " eggs " + r.eggsInside.Count + " enemies " + r.enemies.Count);
        }

        [Fact]
        public void ProbeUI()
        {
            Solo();
            var ui = UIManager.Instance;
            Console.WriteLine("info " + ui.IsUIActive<InfoUI>() + " pause " + ui.IsUIActive<PauseUI>() + " victory " + ui.IsUIActive<VictoryUI>());
            ui.ShowInfo("Battery");
            TestGame.Play("wait 0.1");
            Console.WriteLine(Host.Screen());
            TestGame.Play("key Alpha0", "wait 0.1", "key Alpha6", "wait 0.1");
            Console.WriteLine("credits " + LoopManager.Instance.Credits);
            TestGame.Play("holdkey LeftShift 0.1");
            StandIn.Keys.Set(KeyCode.LeftShift, true);
            TestGame.Play("key P");
            StandIn.Keys.Set(KeyCode.LeftShift, false);
        }
    }
}
