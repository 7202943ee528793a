/*
 * Each test starts a solo match, places modules in the entrance room, drives player 0 through
 * scripted input, then checks module, player and loop state. Solo stores the entrance room and
 * player 0 in static fields that the other methods read, so every test calls it before anything
 * else. Build mirrors a purchase: it loads the prefab to learn its box type, spawns that box, sets
 * its prefab by RPC, keeps the box's constructable, then builds and waits. LoopPlays checks
 * whether a playing sound instance is attached to a module's transform, so a test can see a
 * working sound start and stop.
 */
using System.Linq;
using FMOD.Studio;
using Photon.Pun;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The modules (J37-J50): placed in a solo match's entrance room, used by player 0.</summary>
    public class ModuleTests
    {
        /// <summary>
        /// Static and rewritten by Solo, so a test that skipped Solo would see the previous match's
        /// room and player.
        /// </summary>
        static ShipRoom room;
        static PlayerCharacter player;

        static void Solo()
        {
            // A fresh match per test, so modules and stats from earlier tests do not carry over.
            TestGame.StartSoloMatch();
            room = RoomManager.Instance.entranceRoom;
            player = TestGame.P1;
        }

        /// <summary>The shop's way: a construction box holding the prefab, built at the position.</summary>
        static T Build<T>(string prefab, Vector3 position) where T : Constructable
        {
            // The prefab's own Constructable decides which box is spawned. For example, a boxType
            // of Small gives GrabObject_ConstructionBox_Small.
            var boxType = Resources.Load<GameObject>(prefab).GetComponent<Constructable>().boxType;
            var box = TestGame.Spawn<ConstructionBox>("GrabObject_ConstructionBox_" + boxType, position);
            box.photonView.RPC("SetPrefabName", RpcTarget.All, prefab);
            // Captured before the Build RPC, because the caller keeps only this reference. The
            // cast throws if the prefab's constructable is not a T.
            var built = (T)box.constructable;
            // Builds at the same position the box was spawned at, with 0f as the second argument.
            box.photonView.RPC("Build", RpcTarget.All, position, 0f);
            // Gives the build 1.2 s to finish before the caller uses the module.
            TestGame.Play("wait 1.2");
            return built;
        }

        [Fact]
        public void J37_ABatteryInTheCorePowersTheRoomAndItsDoors()
        {
            Solo();
            // GrabNew puts a new battery in player 0's hands, and Interact at the core stores it.
            var battery = TestGame.GrabNew("GrabObject_Battery");
            TestGame.StandAt(room.roomCore);
            TestGame.Play("press 0 Interact", "wait 0.5");

            Assert.Same(battery, room.roomCore.StoredItem);
            Assert.True(room.roomCore.isOn);
            Assert.True(room.entranceDoor.isActivated);
            // The host screen text counts powered rooms, here one.
            Assert.Contains("RoomsOn: 1", Host.Screen());
            Assert.Equal(RoomStatus.Safe, room.Status);
        }

        [Fact]
        public void J38_HoldingAtADoorOpensItAndWakesTheNextRoom()
        {
            Solo();
            // Any door other than the entrance door. Its other connected room is the one expected
            // to wake.
            var door = room.spaceshipDoors.First(d => d != room.entranceDoor);
            var next = door.ConnectedRooms.First(r => r != room);
            // Forced inactive first, so the later check shows the door woke it.
            next.SetInactive(true);
            // Puts the player 1.5 units from the door on the room-centre side, inside the current
            // room.
            player.transform.position = door.transform.position + (room.centeredPosition - door.transform.position).normalized * 1.5f;
            player.transform.LookAt(door.transform);
            TestGame.Play("wait 0.3");
            // The door is opened by holding Interact, here for 1.2 s.
            TestGame.Play("hold 0 Interact 1.2");

            Assert.True(door.IsOpened);
            Assert.False(next.inactive);
        }

        [Fact]
        public void J39_SittingOnACouchLowersFatigue()
        {
            Solo();
            // Baseline, so the +10 below is measured from whatever the match started with.
            int bonus = LoopManager.Instance.bonusMaxFatigue;
            var couch = Build<ModuleCouch>("Workstation_Couch", new Vector3(14, 0, 14));
            // Fatigue starts at 50.
            player.playerStamina.UpdateFatigue(50, true, false);
            TestGame.StandAt(couch);
            TestGame.Play("press 0 Interact", "wait 3.1");

            Assert.Same(player, couch.WhoIsUsing);
            // About 8 fatigue per second over 3 s: 50 - 24 = 26. The extra 1 allows for the last
            // 0.1 s not counting.
            Assert.InRange(player.playerStamina.currentFatigue, 50 - 3 * 8, 50 - 3 * 8 + 1);
            Assert.Equal(bonus + 10, LoopManager.Instance.bonusMaxFatigue);
            Assert.True(LoopManager.Instance.hasSleeped);

            // A second Interact gets up. The couch stays in reach, and the now-free hands can take
            // a fruit.
            TestGame.Play("press 0 Interact", "wait 0.5");
            Assert.Null(couch.WhoIsUsing);
            Assert.Same(couch, player.moduleInReach);
            var fruit = TestGame.GrabNew("GrabObject_Fruit");
            Assert.Same(fruit, player.grabbing);
        }

        [Fact]
        public void J40_TheFaucetFillsABucket()
        {
            Solo();
            // Powers the room before the faucet is built.
            TestGame.Store(room.roomCore, "GrabObject_Battery");
            var faucet = Build<ModuleFaucet>("Workstation_Faucet", new Vector3(14, 0, 18));
            TestGame.Store(faucet, "GrabObject_Bucket");
            // 3.5 s is long enough for the fill to complete.
            TestGame.Play("wait 3.5");

            // The stored item stays a Bucket while its id turns to Bucket-Full.
            var bucket = (Bucket)faucet.StoredItem;
            Assert.True(bucket.IsFull);
            Assert.Equal("Bucket-Full", bucket.ObjectId);
            Assert.Equal("Done", faucet.tooltipBalloon.currentId);

            // A sink dirtied while filling drops its bucket and its fill sound ends.
            var dirtied = Build<ModuleFaucet>("Workstation_Faucet", new Vector3(18, 0, 18));
            TestGame.Store(dirtied, "GrabObject_Bucket");
            TestGame.Play("wait 1");
            // After 1 s the fill is under way and a sound instance plays on the faucet.
            Assert.True(LoopPlays(dirtied));
            // CleanRPC with false makes the module dirty. The check follows with no wait, so the
            // sound must stop within the RPC call.
            dirtied.photonView.RPC("CleanRPC", RpcTarget.All, false);
            Assert.False(LoopPlays(dirtied));
        }

        [Fact]
        public void J41_TheHeaterCooks()
        {
            Solo();
            TestGame.Store(room.roomCore, "GrabObject_Battery");
            var heater = Build<ModuleHeater>("Workstation_Heater", new Vector3(14, 0, 18));
            // Raw chicken goes in, and 5.5 s later the cooked Chicken is expected.
            TestGame.Store(heater, "GrabObject_Chicken_Raw");
            TestGame.Play("wait 5.5");

            Assert.Equal("Chicken", heater.StoredItem.ObjectId);
            // Cooking sets a loop-wide flag as well as changing the item.
            Assert.True(LoopManager.Instance.hasCooked);
            Assert.Equal("Done", heater.tooltipBalloon.currentId);
            // The cooking sound has ended once the heater is done.
            Assert.False(LoopPlays(heater));
        }

        static bool LoopPlays(Module module)
        {
            // Matches on the transform, so any sound attached to the module counts, whichever
            // event it is.
            return EventInstance.Existing.Any(i => i.playing && i.attachedTo == module.transform);
        }

        [Fact]
        public void J42_TheMixerMakesADrinkFromItsInputs()
        {
            Solo();
            TestGame.Store(room.roomCore, "GrabObject_Battery");
            var mixer = Build<ModuleMixer>("Workstation_Mixer", new Vector3(14, 0, 18));
            // Three fruits are fed one at a time. After each one, the hands are empty and the
            // input count has risen by one.
            for (int i = 0; i < 3; i++)
            {
                TestGame.GrabNew("GrabObject_Fruit");
                TestGame.StandAt(mixer);
                TestGame.Play("press 0 Interact", "wait 3.5");
                Assert.Null(player.grabbing);
                Assert.Equal(i + 1, mixer.mixerAnimation.inputCount);
            }
            // 10 s more for the mix to finish.
            TestGame.Play("wait 10");

            Assert.Equal("Done", mixer.tooltipBalloon.currentId);
            // Interact at the finished mixer hands the drink to the player.
            TestGame.Play("press 0 Interact", "wait 0.3");
            Assert.Equal("Drink", player.grabbing.ObjectId);
        }

        [Fact]
        public void J43_TheHortaGrowsFruitAndNeedsWater()
        {
            Solo();
            TestGame.Store(room.roomCore, "GrabObject_Battery");
            var horta = Build<ModuleHorta>("Workstation_Horta", new Vector3(14, 0, 18));
            // 21 s to grow the first fruit.
            TestGame.Play("wait 21");
            Assert.Equal("Fruit", horta.StoredItem.ObjectId);

            // A further 60 s without care, and the planter needs water.
            TestGame.Play("wait 60");
            Assert.True(horta.NeedsWater);
            Assert.Equal("NeedsWater", horta.tooltipBalloon.currentId);
            // CleanRPC with two true arguments clears the need for water.
            horta.photonView.RPC("CleanRPC", RpcTarget.All, true, true);
            Assert.False(horta.NeedsWater);
        }

        [Fact]
        public void J44_ALitLampSlowsTheAliensInItsRoom()
        {
            Solo();
            TestGame.Store(room.roomCore, "GrabObject_Battery");
            var lamp = Build<ModuleLamp>("Workstation_Lamp", new Vector3(14, 0, 18));
            var alien = TestGame.Spawn<EnemyAI>("Alien", new Vector3(16, 0, 12));
            // One second for the lamp to pick up the alien in its room.
            TestGame.Play("wait 1");

            Assert.Same(lamp, alien.tauntedBy);
            // Half the base alien speed, compared to three decimal places.
            Assert.Equal(GameValues.Instance.alienMoveSpeed * 0.5f, alien.alienMoveSpeed, 3);
            Assert.True(lamp.GetComponentInChildren<Light>().enabled);

            // Unpowered (the battery taken out of the core), then removed: the alien walks at full speed again.
            TestGame.StandAt(room.roomCore);
            // Interact at the core takes the battery back out.
            TestGame.Play("press 0 Interact", "wait 0.5");
            Assert.False(lamp.GetComponentInChildren<Light>().enabled);
            // Here the agent's actual speed is checked, not the alien's stored move speed.
            Assert.Equal(GameValues.Instance.alienMoveSpeed, alien.Agent.speed, 3);
            // Interact again puts the battery back, and the lamp taunts the alien once more.
            TestGame.Play("press 0 Interact", "wait 1");
            Assert.Same(lamp, alien.tauntedBy);
            TestGame.StandAt(lamp);
            // Holding Drop for 1.5 s at the lamp removes it, leaving a hologram, and the slowdown
            // ends.
            TestGame.Play("hold 0 Drop 1.5");
            Assert.True(lamp.isHologramMode);
            Assert.Equal(GameValues.Instance.alienMoveSpeed, alien.Agent.speed, 3);
        }

        [Fact]
        public void J45_APlantRestsThePlayersInItsRoom()
        {
            Solo();
            Build<ModulePlant>("Workstation_Plant", new Vector3(14, 0, 18));
            player.playerStamina.UpdateFatigue(50, true, false);
            // No interaction needed: the plant works on players in its room.
            TestGame.Play("wait 3");

            // From 50, about 2 to 3 fatigue is lost in 3 s, so the result lies between 47 and 48.
            Assert.InRange(player.playerStamina.currentFatigue, 47, 48);
        }

        [Fact]
        public void J46_ANightstandBoostsTheCouchNextToIt()
        {
            Solo();
            var couch = Build<ModuleCouch>("Workstation_Couch", new Vector3(14, 0, 14));
            // Built 4 units beside the couch so the two count as neighbours.
            var nightstand = Build<ModuleNightstand>("Workstation_Nightstand", new Vector3(18, 0, 14));
            player.playerStamina.UpdateFatigue(50, true, false);
            TestGame.StandAt(couch);
            TestGame.Play("press 0 Interact", "wait 1.1");

            // With the nightstand, 1.1 s on the couch lowers fatigue by 12, against 8 per second
            // for the couch alone in J39.
            Assert.InRange(player.playerStamina.currentFatigue, 50 - 12, 50 - 12 + 1);
            // The boost effect is instantiated under the nightstand's model.
            Assert.NotNull(nightstand.modelReference.Find("FX_Passive_RestBoost_Nightstand(Clone)"));
        }

        [Fact]
        public void J47_EatingBesidePortraitsRecoversMore()
        {
            Solo();
            Build<ModulePortraits>("Workstation_Portraits", new Vector3(14, 0, 18));
            // Hunger starts at 60.
            player.playerStamina.UpdateHunger(60, true);
            TestGame.GrabNew("GrabObject_Fruit");
            // Holding UseItem for 2.5 s eats the held fruit.
            TestGame.Play("hold 0 UseItem 2.5");

            int recovery = GameValues.Instance.FruitHungerRecovery;
            // Expects 60 minus twice the fruit's recovery, allowing 5 below and 2 above.
            Assert.InRange(player.playerStamina.currentHunger, 60 - 2 * recovery - 5, 60 - 2 * recovery + 2);
        }

        /// <summary>A buff of 1.5 gives 15 more for a fruit's 10 (the held button starts the next bite's 3).</summary>
        [Fact]
        public void J47_AFractionalBuffIsNotCutToAWholeNumber()
        {
            Solo();
            Build<ModulePortraits>("Workstation_Portraits", new Vector3(14, 0, 18));
            // Overrides the buff value for the whole match.
            GameValues.Instance.portraitBuffToPlayer.value = 1.5f;
            player.playerStamina.UpdateHunger(60, true);
            TestGame.GrabNew("GrabObject_Fruit");
            TestGame.Play("hold 0 UseItem 2.5");

            // If the buff were cut to 1, the fruit would give 10 + 10 = 20 and hunger would land
            // at 34, above the 29 to 31 range.
            Assert.InRange(player.playerStamina.currentHunger, 60 - 6 - 25, 60 - 6 - 25 + 2);
        }

        [Fact]
        public void J48_ThePetsBedSpawnsTheDogWhichRestsThere_RemovalHidesIt()
        {
            Solo();
            // After 26 s of play, the test expects exactly one delivered construction box, holding
            // the pets bed.
            TestGame.Play("wait 26");
            var box = Object.FindObjectsOfType<ConstructionBox>().Single();
            Assert.IsType<ModulePets>(box.constructable);
            // Puts the player 0.8 units behind the box, facing +z, so the box is straight ahead
            // when Interact is pressed.
            player.transform.position = box.transform.position - Vector3.forward * 0.8f;
            player.transform.rotation = Quaternion.identity;
            TestGame.Play("wait 0.3", "press 0 Interact", "wait 0.3");
            // Carries the box to (15, 0, 13), where UseItem places it.
            player.transform.position = new Vector3(15, 0, 13);
            TestGame.Play("wait 0.1");
            TestGame.Play("press 0 UseItem", "wait 1.5");

            var bed = Object.FindObjectOfType<ModulePets>();
            Assert.Contains(bed.pet, Pet.pets);
            // Drains the pet's energy so it goes to rest.
            bed.pet.currentEnergy = 0.5f;
            TestGame.Play("wait 6");
            Assert.True(bed.pet.isResting);
            // Resting means lying within 0.5 units of the bed centre.
            Assert.True(Vector3.Distance(bed.pet.transform.position, bed.bedCenter.position) < 0.5f);
            // The host screen is also expected to list a fruit object.
            Assert.Contains("Object-Fruit", Host.Screen());

            TestGame.StandAt(bed);
            // Removing the bed deactivates the pet and packs the bed back into the single
            // construction box.
            TestGame.Play("hold 0 Drop 1.5");
            Assert.False(bed.pet.gameObject.activeInHierarchy);
            Assert.Same(bed, Object.FindObjectsOfType<ConstructionBox>().Single().constructable);
        }

        [Fact]
        public void J49_TheRobotDockSpawnsItsRobot()
        {
            Solo();
            TestGame.Store(room.roomCore, "GrabObject_Battery");
            var dock = Build<ModuleFlobotics>("Workstation_FloombaWater", new Vector3(14, 0, 18));
            TestGame.Play("wait 0.5");

            // The one robot in the scene must be the one the dock references.
            var robot = Object.FindObjectOfType<Floomba>();
            Assert.NotNull(robot);
            Assert.Same(robot, dock.floomba);
        }

        [Fact]
        public void J50_AnOutletExtensionJoinsThePowerNetwork()
        {
            Solo();
            // Spawned by hand rather than through Build, so the box can be carried and its
            // placement preview checked before building.
            var box = TestGame.Spawn<ConstructionBox>("GrabObject_ConstructionBox_Small", new Vector3(12, 0, 14));
            box.photonView.RPC("SetPrefabName", RpcTarget.All, "Workstation_OutletExtension");
            var extension = (ModuleOutletExtension)box.constructable;
            player.transform.position = new Vector3(12, 0, 14);
            player.transform.rotation = Quaternion.identity;
            // Puts the box in player 0's hands by view id, which starts the preview.
            box.photonView.RPC("Grab", RpcTarget.All, player.photonView.ViewID);
            TestGame.Play("wait 0.2");
            // The preview wires the room's outlet above and not the free cell on the left.
            Assert.True(extension.upWire.gameObject.activeSelf);
            Assert.False(extension.leftWire.gameObject.activeSelf);

            // A short UseItem hold places the extension, and 1.2 s lets the build finish.
            TestGame.Play("hold 0 UseItem 0.2", "wait 1.2");
            // The faucet goes on the same cell as the extension.
            var faucet = Build<ModuleFaucet>("Workstation_Faucet", new Vector3(12, 0, 14));
            // The battery goes in after both are built, so power reaches the faucet through the
            // new outlet.
            TestGame.Store(room.roomCore, "GrabObject_Battery");
            TestGame.Play("wait 0.2");

            Assert.Contains(extension.outlet, room.outlets);
            // The faucet draws from the extension's outlet, not from an outlet the room already
            // had.
            Assert.Same(extension.outlet, faucet.powerOutlet);
            Assert.True(faucet.isPowered);
        }

        [Fact]
        public void ABuildOnATakenCellIsRefused()
        {
            Solo();
            // Takes the cell at (16, 0, 18).
            Build<ModuleFaucet>("Workstation_Faucet", new Vector3(16, 0, 18));
            // The player stands at (16, 0, 16) facing +z, toward the faucet.
            player.transform.position = new Vector3(16, 0, 16);
            player.transform.rotation = Quaternion.identity;
            var box = TestGame.SpawnInFront("GrabObject_ConstructionBox_Small");
            box.photonView.RPC("SetPrefabName", RpcTarget.All, "Workstation_Portraits");
            // Picks up the box and tries to place it. Because the box is still in hand afterwards,
            // the placement was refused.
            TestGame.Play("wait 0.2", "press 0 Interact", "wait 0.3", "hold 0 UseItem 0.2", "wait 1.2");
            Assert.Same(box, player.grabbing);

            // Turned to face -z, away from the faucet, the placement goes through.
            player.transform.rotation = Quaternion.Euler(0, 180, 0);
            TestGame.Play("wait 0.2", "hold 0 UseItem 0.2", "wait 1.2");
            // Uses Unity's bool conversion on objects: the built-and-destroyed box counts as
            // false.
            Assert.False(box);
        }

        [Fact]
        public void ADirtyModuleRefusesWorkUntilCleaned()
        {
            Solo();
            var couch = Build<ModuleCouch>("Workstation_Couch", new Vector3(14, 0, 14));
            // CleanRPC with false dirties the couch.
            couch.photonView.RPC("CleanRPC", RpcTarget.All, false);
            TestGame.StandAt(couch);
            TestGame.Play("press 0 Interact", "wait 0.5");
            Assert.Null(couch.WhoIsUsing);
            // Instead of seating the player, the tooltip shows Dirty.
            Assert.Equal("Dirty", couch.tooltipBalloon.currentId);

            // Once cleaned, the same Interact seats the player.
            couch.photonView.RPC("CleanRPC", RpcTarget.All, true);
            TestGame.Play("press 0 Interact", "wait 0.5");
            Assert.Same(player, couch.WhoIsUsing);
        }
    }
}
