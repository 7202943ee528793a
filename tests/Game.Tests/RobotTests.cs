/*
 * Each test boots a solo match, powers the player's room with a battery in its room core, then
 * places a robot dock (water or food) at (18,0,12) and reads its robot from the dock. Buckets,
 * tables, faucets and food are spawned as room objects, sometimes made dirty or filled over RPCs,
 * and script waits let the robot's state machine run. The checks read the robot's current state,
 * targets, held item, energy and position, plus the player's stamina and the host's screen text.
 */
using Photon.Pun;
using Photon.Realtime;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The cleaning robot (J69-J75) in a solo match.
    /// Modules and items are placed as room objects in the player's room (centre 15,0,15), which a
    /// battery powers.
    /// </summary>
    public class RobotTests
    {
        /// <summary>
        /// Returns player 0 after powering its room, since the robots are only tested in a powered
        /// room.
        /// </summary>
        static PlayerCharacter Solo()
        {
            TestGame.StartSoloMatch();
            TestGame.Store(TestGame.P1.GetCurrentRoom().roomCore, "GrabObject_Battery");
            return TestGame.P1;
        }

        /// <summary>
        /// The robot is read only after the half-second wait, once the new dock holds it.
        /// </summary>
        static Floomba Robot(string dock)
        {
            var home = TestGame.Spawn<ModuleFlobotics>(dock, new Vector3(18, 0, 12));
            TestGame.Play("wait 0.5");
            return home.floomba;
        }

        /// <summary>
        /// Spawns a bucket at the robot, sets it full or empty after a short wait, then has every
        /// client run Grab with the robot's view ID so the robot starts out holding it.
        /// </summary>
        static Bucket BucketFor(Floomba robot, bool full)
        {
            var bucket = TestGame.Spawn<Bucket>("GrabObject_Bucket", robot.transform.position);
            TestGame.Play("wait 0.1");
            bucket.FillBucket(full, false);
            bucket.photonView.RPC("Grab", RpcTarget.All, robot.photonView.ViewID);
            return bucket;
        }

        [Fact]
        public void J69_RobotLinkedToItsDockDrainsAndShowsNoEnergy()
        {
            Solo();
            var robot = Robot("Workstation_FloombaWater");
            // The dock's robot must point back to the dock through homeBase, both ways round.
            Assert.Equal(robot, ((ModuleFlobotics)robot.homeBase).floomba);

            robot.currentEnergy = 1;
            // (13,0,16) is about 6.4 units from the dock at (18,0,12), so one unit of energy runs
            // out away from home.
            robot.transform.position = new Vector3(13, 0, 16);
            TestGame.Play("wait 1.5");

            Assert.Equal(0, robot.currentEnergy);
            Assert.True(robot.charAnimator.GetBool("isLowBattery"));
            // The empty battery shows in both the animator flag and the host's screen.
            Assert.Contains("NoEnergy", Host.Screen());
        }

        [Fact]
        public void J69_ARobotIsForgottenWhenItsMatchEnds()
        {
            Solo();
            Robot("Workstation_FloombaWater");
            // A client-timeout disconnect ends the match, and "click OK" dismisses what follows.
            LoopManager.Instance.OnDisconnected(DisconnectCause.ClientTimeout);
            TestGame.Play("wait 1", "click OK", "wait 1");

            // Floomba.floombas is static and outlives the scene, so it must be emptied when the
            // match ends.
            Assert.Empty(Floomba.floombas);
        }

        [Fact]
        public void J75_RobotOutOfEnergyGoesHomeAndChargesFull()
        {
            Solo();
            var robot = Robot("Workstation_FloombaWater");
            robot.currentEnergy = 0;
            robot.transform.position = new Vector3(13, 0, 16);
            // Starting empty at (13,0,16), the robot has 14 seconds to drive home and fill to
            // MaxEnergy.
            TestGame.Play("wait 14");

            Assert.True(Vector3.Distance(robot.transform.position, robot.homeBase.transform.position) < 1f);
            Assert.Equal(robot.MaxEnergy, robot.CurrentEnergy);
            Assert.False(robot.tooltipBalloon.isShowing);
        }

        [Fact]
        public void J70_CleanerRobotPicksBucketForDirtyPlayer()
        {
            var player = Solo();
            var bucket = TestGame.Spawn<Bucket>("GrabObject_Bucket", new Vector3(12, 0, 17));
            // The bucket and the dirty player exist before the robot does, so its first choice
            // must target both.
            player.playerStamina.UpdateDirt(30, true, false);
            var robot = Robot("Workstation_FloombaWater");

            // Checked right after the half-second wait in Robot, with no further time passing.
            Assert.IsType<FloombaStateGrabObject>(robot.stateMachine.currentState);
            Assert.Equal(player, robot.targetCharacter);
            Assert.Equal(bucket, robot.targetGrabobject);
        }

        [Fact]
        public void J71_RobotFetchesBucketFromTheFloor()
        {
            Solo();
            var bucket = TestGame.Spawn<Bucket>("GrabObject_Bucket", new Vector3(12, 0, 17));
            var robot = Robot("Workstation_FloombaWater");
            // The bucket is at (12,0,17), and 5 seconds are enough for the robot to reach it and
            // pick it up.
            TestGame.Play("wait 5");

            Assert.Equal(bucket, robot.grabbing);
            Assert.True(robot.charAnimator.GetBool("isGrabbing"));
        }

        [Fact]
        public void J71_RobotLeavesTheBucketAPlayerPicksUpFirst()
        {
            var player = Solo();
            var bucket = TestGame.Spawn<Bucket>("GrabObject_Bucket", new Vector3(12, 0, 17));
            var robot = Robot("Workstation_FloombaWater");
            // Player 0 stands 1.2 units south of the bucket, facing it.
            TestGame.StandAt(bucket);
            // Polls for up to 100 × 0.05 = 5 seconds until the robot has reached the bucket.
            for (int i = 0; i < 100 && !robot.AgentArrived; i++)
                TestGame.Play("wait 0.05");

            // The player takes it while the robot waits to grab it.
            TestGame.Play("wait 0.8", "press 0 Interact", "wait 1");

            Assert.Equal(bucket, player.grabbing);
            // Once the player holds the bucket, the robot must have left its grab state.
            Assert.IsNotType<FloombaStateGrabObject>(robot.stateMachine.currentState);
        }

        [Fact]
        public void J72_RobotFillsBucketAtFaucet()
        {
            Solo();
            var robot = Robot("Workstation_FloombaWater");
            var bucket = BucketFor(robot, false);
            // Given an empty bucket, the robot has 6 seconds to fill it and leave it stored in the
            // faucet.
            TestGame.Play("wait 6");

            Assert.True(bucket.isFull);
            Assert.Equal(ModuleFaucet.Instance, bucket.whatIsStoring);
        }

        [Fact]
        public void J72_RobotPassesADirtyFaucetOnItsWayToACleanOne()
        {
            Solo();
            var faucet = TestGame.Spawn<ModuleFaucet>("Workstation_Faucet", new Vector3(16.8f, 0, 15.6f));
            var robot = Robot("Workstation_FloombaWater");
            // CleanRPC(false) dirties the new faucet on every client, after the robot exists.
            faucet.photonView.RPC("CleanRPC", RpcTarget.All, false);
            var bucket = BucketFor(robot, false);
            // Only 3 seconds are allowed here, against 6 in the test above.
            TestGame.Play("wait 3");

            Assert.True(bucket.isFull);
            Assert.Equal(ModuleFaucet.Instance, bucket.whatIsStoring);
        }

        [Fact]
        public void J73_RobotThrowsWaterOnDirtyPlayerAndDirtyModule()
        {
            var player = Solo();
            var table = TestGame.Spawn<ModuleTable>("Workstation_Table", new Vector3(18, 0, 18));
            TestGame.Play("wait 0.1");
            // The table is dirtied only after a 0.1 second wait following its spawn.
            table.photonView.RPC("CleanRPC", RpcTarget.All, false);
            player.playerStamina.UpdateDirt(30, true, false);
            var robot = Robot("Workstation_FloombaWater");
            BucketFor(robot, true);
            // With a full bucket, 25 seconds must be enough to clean both the player and the
            // table.
            TestGame.Play("wait 25");

            Assert.Equal(0f, player.playerStamina.currentDirtiness);
            Assert.False(table.IsDirty);
        }

        [Fact]
        public void J73_RobotStaysForItsThrowThenRefills()
        {
            Solo();
            var table = TestGame.Spawn<ModuleTable>("Workstation_Table", new Vector3(18, 0, 18));
            TestGame.Play("wait 0.1");
            table.photonView.RPC("CleanRPC", RpcTarget.All, false);
            var robot = Robot("Workstation_FloombaWater");
            var bucket = BucketFor(robot, true);
            // Polls for up to 200 × 0.05 = 10 seconds until the bucket is no longer full, which
            // marks the throw.
            for (int i = 0; i < 200 && bucket.isFull; i++)
                TestGame.Play("wait 0.05");
            Vector3 spot = robot.transform.position;
            TestGame.Play("wait 1.5");

            // The robot must stay put, within 0.1 units, for 1.5 seconds after the throw.
            Assert.True(Vector3.Distance(spot, robot.transform.position) < 0.1f);
            TestGame.Play("wait 5");
            // Five seconds later the bucket must be full again.
            Assert.True(bucket.isFull);
        }

        [Fact]
        public void J74_FoodRobotTakesFoodToHungryPlayer()
        {
            var player = Solo();
            var table = TestGame.Spawn<ModuleTable>("Workstation_Table", new Vector3(18, 0, 18));
            var chicken = TestGame.Spawn<Fruit>("GrabObject_Chicken", new Vector3(18, 0, 18));
            TestGame.Play("wait 0.1");
            // The chicken is stored on the table over RPC, so the food robot finds it there.
            table.photonView.RPC("StoreItem", RpcTarget.All, chicken.photonView.ViewID);
            player.playerStamina.UpdateHunger(50, true);
            var robot = Robot("Workstation_FloombaFood");
            TestGame.Play("wait 7");

            Assert.IsType<FloombaStateDeliverToPlayer>(robot.stateMachine.currentState);
            Assert.Equal(chicken, robot.grabbing);
            // After 7 seconds the robot must be delivering the chicken and be within 2 units of
            // the hungry player.
            Assert.True(Vector3.Distance(robot.transform.position, player.transform.position) < 2f);
        }
    }
}
