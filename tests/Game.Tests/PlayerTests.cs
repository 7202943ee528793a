/*
 * Each test boots a fresh solo or duo match through TestGame, drives the player with host script
 * lines ("press", "hold", "wait", "axis") or by holding pad buttons directly, and then asserts on
 * game state read from singletons such as MultiplayerManager, ModuleManager and CameraManager. The
 * waits between lines give the running game time to act on the input before anything is checked.
 * The singletons are shared, so these tests depend on the assembly-wide setting in TestGame that
 * turns off parallel runs.
 */
using System.Linq;
using Photon.Pun;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The player in a solo match (jobs J17-J31, J96), driven through the host.</summary>
    public class PlayerTests
    {
        /// <summary>
        /// Sorts every module of type T by distance to the player and takes the closest; LINQ First
        /// throws InvalidOperationException if the match holds no module of that type.
        /// </summary>
        static T Nearest<T>(PlayerCharacter p) where T : Module
        {
            return ModuleManager.Instance.Modules.OfType<T>().OrderBy(m => Vector3.Distance(m.transform.position, p.transform.position)).First();
        }

        [Fact]
        public void J17_Spawn_ListsPlayerWithLabelHeadAndColour()
        {
            TestGame.StartSoloMatch();
            PlayerCharacter p = TestGame.P1;
            // A solo match must hold exactly one player character.
            Assert.Single(MultiplayerManager.instance.playerCharacters);
            Assert.Contains(CameraManager.Instance.targetGroup.m_Targets, t => t.target == p.transform);
            Assert.Equal("P1", p.playerIdLabel.text);
            // The label colour is looked up in playerIdColors by the player's ColorId.
            Assert.Equal(p.playerIdColors[p.playerData.ColorId], p.playerIdLabel.color);
            Transform heads = p.transform.Find("Model/Heads");
            Assert.True(heads.Find(p.playerData.HeadId).gameObject.activeSelf);
            // Children named "Character" are left out of the count, so exactly one head child may
            // be active, and the line above shows it is the one named by HeadId.
            Assert.Equal(1, heads.Cast<Transform>().Count(h => h.name != "Character" && h.gameObject.activeSelf));
        }

        [Fact]
        public void J18_MoveAxis_MovesPlayer()
        {
            TestGame.StartSoloMatch();
            Vector3 start = TestGame.P1.transform.position;
            // The test relies on this axis line moving player 0 for long enough to cover more than
            // 2 units and end further along +x.
            TestGame.Play("axis 0 0 1 1");
            Assert.True(Vector3.Distance(start, TestGame.P1.transform.position) > 2f);
            Assert.True(TestGame.P1.transform.position.x > start.x);
        }

        [Fact]
        public void J19_Grab_HoldsItem_AndRefusesASecondOne()
        {
            TestGame.StartSoloMatch();
            GrabObject battery = TestGame.GrabNew("GrabObject_Battery");
            Assert.Same(battery, TestGame.P1.grabbing);
            // While held, the item is parented to the grab trigger and has no Rigidbody; J20 shows
            // the Rigidbody comes back on drop.
            Assert.Same(TestGame.P1.grabTrigger.transform, battery.transform.parent);
            Assert.Null(battery.GetComponent<Rigidbody>());

            // A second item spawns in front while the hands are full; the press must leave the
            // first item held and the new one ungrabbed.
            GrabObject second = TestGame.GrabNew("GrabObject_Battery");
            Assert.Same(battery, TestGame.P1.grabbing);
            Assert.False(second.isBeingGrabbed);
        }

        [Fact]
        public void J20_Give_BetweenLocalPlayers_ThenDrop()
        {
            TestGame.StartDuoMatch();
            PlayerCharacter p = TestGame.P1, q = MultiplayerManager.instance.playerCharacters[1];
            Assert.Equal("P2", q.playerIdLabel.text);
            GrabObject battery = TestGame.GrabNew("GrabObject_Battery");
            // Standing the second player one unit ahead of the first makes Drop hand the battery
            // over rather than let it fall.
            q.transform.position = p.transform.position + p.transform.forward;
            TestGame.Play("wait 0.3", "press 0 Drop", "wait 0.3");
            Assert.Null(p.grabbing);
            Assert.Same(battery, q.grabbing);

            // With nobody in front, Drop releases the item: it is unparented and its Rigidbody is
            // back.
            TestGame.Play("press 1 Drop", "wait 0.3");
            Assert.Null(q.grabbing);
            Assert.Null(battery.transform.parent);
            Assert.NotNull(battery.GetComponent<Rigidbody>());
        }

        [Fact]
        public void J21_UsingAHeldBroom_SwingsItWhileUseIsHeld()
        {
            TestGame.StartSoloMatch();
            GrabObject broom = TestGame.GrabNew("GrabObject_Broom");
            // The button is held through SetButton instead of a timed "hold" line, so the swing
            // can be checked while Use is still down.
            Pads.SetButton(0, "UseItem", true);
            TestGame.Play("wait 0.3");
            Assert.True(broom.isBeingUsed);
            Assert.True(TestGame.P1.charAnimator.GetBool("isAttacking"));
            Pads.SetButton(0, "UseItem", false);
            TestGame.Play("wait 0.3");
            Assert.False(broom.isBeingUsed);
            Assert.False(TestGame.P1.charAnimator.GetBool("isAttacking"));
        }

        [Fact]
        public void J22_EatFruit_UntilGone_LowersHunger()
        {
            TestGame.StartSoloMatch();
            TestGame.P1.playerStamina.UpdateHunger(50, true);
            GrabObject fruit = TestGame.GrabNew("GrabObject_Fruit");
            TestGame.Play("hold 0 UseItem 6");
            // Unity's overloaded == reports a destroyed object as null, while Assert.Null would
            // still see a live C# reference, so the eaten fruit is checked this way.
            Assert.True(fruit == null);
            Assert.Null(TestGame.P1.grabbing);
            // Hunger starts at 50, so eating the whole fruit must remove more than 15.
            Assert.True(TestGame.P1.playerStamina.currentHunger < 35f);
        }

        /// <summary>Doubling counts for the next bite only: 3 + 20, then 3 + 10.</summary>
        [Fact]
        public void J22_DoubledFood_DoublesOnlyTheNextBite()
        {
            TestGame.StartSoloMatch();
            TestGame.P1.playerStamina.UpdateHunger(80, true);
            TestGame.GrabNew("GrabObject_Fruit");
            TestGame.P1.doubleNextFood = true;
            TestGame.Play("hold 0 UseItem 6");
            // The allowed range is 44 to 49: 80 minus the full 36 from the summary, with up to 5
            // of slack above it.
            Assert.InRange(TestGame.P1.playerStamina.currentHunger, 80 - 36, 80 - 36 + 5);
        }

        [Fact]
        public void J23_Interact_StoresThenPicksTheBatteryOfTheEnergyCore()
        {
            TestGame.StartSoloMatch();
            GrabObject battery = TestGame.GrabNew("GrabObject_Battery");
            ModuleEnergyCore core = Nearest<ModuleEnergyCore>(TestGame.P1);
            TestGame.StandAt(core);
            Assert.Same(core, TestGame.P1.moduleInReach);
            // With a battery in hand, Interact stores it in the module in reach.
            TestGame.Play("press 0 Interact", "wait 0.3");
            Assert.Same(core, battery.whatIsStoring);
            Assert.Null(TestGame.P1.grabbing);
            // With empty hands, the same Interact takes the stored battery back out.
            TestGame.Play("press 0 Interact", "wait 0.3");
            Assert.Same(battery, TestGame.P1.grabbing);
            Assert.Null(core.StoredItem);
        }

        [Fact]
        public void J24_Deconstruct_RefusedInQuarantine_StartsOtherwise()
        {
            TestGame.StartSoloMatch();
            ModuleDoor door = Nearest<ModuleDoor>(TestGame.P1);
            // Deconstruction is allowed first, so quarantine is the only thing that can block it.
            door.CannotBeDeconstructed = false;
            door.InQuarantine = true;
            TestGame.StandAt(door);
            Pads.SetButton(0, "Drop", true);
            TestGame.Play("wait 0.4");
            Assert.False(door.IsDeconstructing);
            // Drop is released and held again after a pause, so the second attempt is a new hold,
            // not the refused one carried on.
            Pads.SetButton(0, "Drop", false);

            door.InQuarantine = false;
            TestGame.Play("wait 0.3");
            Pads.SetButton(0, "Drop", true);
            TestGame.Play("wait 0.4");
            Assert.Same(TestGame.P1, door.WhoIsDeconstructing);
        }

        [Fact]
        public void J25_InfoWindow_AndPingEveryPointSevenSeconds()
        {
            TestGame.StartSoloMatch();
            TestGame.StandAt(Nearest<ModuleEnergyCore>(TestGame.P1));
            TestGame.Play("press 0 Info", "wait 0.2");
            // The info window is read from the host's screen text.
            Assert.Contains("Title: Energy Core", Start.Host.Screen());
            TestGame.Play("hold 0 Ping 1");
            // Pings at the start of the hold and every 0.7 seconds give pings at 0 and 0.7 in a 1
            // second hold, so exactly two FX_Ping clones; FindObjectsOfType counts only active
            // objects.
            Assert.Equal(2, Object.FindObjectsOfType<Transform>().Count(t => t.name == "FX_Ping(Clone)"));
        }

        [Fact]
        public void J26_SprayingAPlayer_QuarantinesItForItsTime()
        {
            TestGame.StartDuoMatch();
            PlayerCharacter q = MultiplayerManager.instance.playerCharacters[1];
            TestGame.GrabNew("GrabObject_Spray");
            q.transform.position = TestGame.P1.transform.position + TestGame.P1.transform.forward;
            // The spray is used for 0.3 seconds on the second player, who stands one unit ahead.
            TestGame.Play("hold 0 UseItem 0.3", "wait 1");
            Assert.True(q.InQuarantine);
            Assert.False(TestGame.P1.InQuarantine);
            // After 7 more seconds, about 8.3 seconds after the spray, the quarantine must be
            // over.
            TestGame.Play("wait 7");
            Assert.False(q.InQuarantine);
        }

        [Fact]
        public void J27_HungerAtMax_PlayerFaints_AndTheMatchIsLost()
        {
            TestGame.StartSoloMatch();
            TestGame.P1.playerStamina.UpdateHunger(99, true);
            TestGame.Play("wait 3");
            Assert.True(TestGame.P1.isPassedOut);
            // The only player has fainted, so after 3 more seconds the match counts as lost.
            TestGame.Play("wait 3");
            Assert.True(LoopManager.Instance.gameOver);
            Assert.Contains("[GameOver]", Start.Host.Screen());
        }

        [Fact]
        public void J27_DirtAtMax_PlayerDies_LeavingABody()
        {
            TestGame.StartSoloMatch();
            GrabObject battery = TestGame.GrabNew("GrabObject_Battery");
            // Dirt is pushed straight to 100.
            TestGame.P1.playerStamina.UpdateDirt(100, false, true);
            TestGame.Play("wait 1");
            Assert.True(TestGame.P1.dead);
            Assert.False(TestGame.P1.gameObject.activeSelf);
            Assert.False(battery.isBeingGrabbed);
            // GameObject.Find only sees active objects, so the body left in the player's place
            // must be active.
            Assert.NotNull(GameObject.Find("GrabObject_PlayerDead(Clone)"));
        }

        [Fact]
        public void J28_PetTheDog()
        {
            TestGame.StartSoloMatch();
            // The dog is created through Photon one unit in front of the player, within reach
            // after a short wait.
            Dog dog = PhotonNetwork.Instantiate("Pet_Dog", TestGame.P1.transform.position + TestGame.P1.transform.forward, Quaternion.identity).GetComponent<Dog>();
            TestGame.Play("wait 0.3");
            Assert.Same(dog, TestGame.P1.dogInReach);
            TestGame.Play("press 0 Interact", "wait 1");
            Assert.True(TestGame.P1.isPetting);
            Assert.True(dog.GetComponentInChildren<Animator>().GetBool("isHappy"));
            TestGame.Play("wait 3");
            // Petting ends by itself within the 3 further seconds, with no input.
            Assert.False(TestGame.P1.isPetting);
        }

        [Fact]
        public void J29_SleepCloud_InSameRoom_RaisesFatigue()
        {
            TestGame.StartSoloMatch();
            float before = TestGame.P1.playerStamina.currentFatigue;
            // The cloud is made with a local Instantiate, not through Photon, and is tied to the
            // player's room by hand on the next line.
            GameObject cloud = Object.Instantiate(Resources.Load<GameObject>("SleepCloud"), TestGame.P1.transform.position, Quaternion.identity);
            cloud.GetComponent<SleepCloud>().room = TestGame.P1.GetCurrentRoom();
            TestGame.Play("wait 0.5");
            // Within half a second, fatigue must rise by at least 16, and the debuff effect and
            // fatigue UI must show.
            Assert.True(TestGame.P1.playerStamina.currentFatigue >= before + 16f);
            Assert.True(TestGame.P1.debuffEffect.isPlaying);
            Assert.True(TestGame.P1.playerStamina.fatigueUI.activeSelf);
        }

        [Fact]
        public void J30_Upkeep_ClaimsAnAudioListenerSlot()
        {
            TestGame.StartSoloMatch();
            FMODUnity.StudioListener listener = TestGame.P1.GetComponent<FMODUnity.StudioListener>();
            Assert.True(listener.enabled);
            // The test expects the FMOD listener on the solo player to be enabled with
            // ListenerNumber 1.
            Assert.Equal(1, listener.ListenerNumber);
        }

        [Fact]
        public void J31_ItemLostInSpace_ReturnsNearThePlayer()
        {
            TestGame.StartSoloMatch();
            GrabObject battery = TestGame.SpawnInFront("GrabObject_Battery");
            // The battery is dropped 20 units below the player; within 2 seconds it must be back
            // within 2 units.
            battery.transform.position = TestGame.P1.transform.position + Vector3.down * 20f;
            TestGame.Play("wait 2");
            Assert.True(Vector3.Distance(battery.transform.position, TestGame.P1.transform.position) < 2f);
        }

        [Fact]
        public void J31_ItemSmallerThanUnitScale_KeepsItsScale()
        {
            TestGame.StartSoloMatch();
            // Resources.Load returns the prefab asset itself, so this scale of 0.5 is what the
            // next spawned copy starts with.
            Resources.Load<GameObject>("GrabObject_Battery").transform.localScale = Vector3.one * 0.5f;
            GrabObject battery = TestGame.SpawnInFront("GrabObject_Battery");
            TestGame.Play("wait 0.5");
            // Half a second after spawning, the copy must still be at scale 0.5.
            Assert.Equal(Vector3.one * 0.5f, battery.transform.localScale);
        }

        [Fact]
        public void J31_LooseFruitSpoilsIntoTrash()
        {
            TestGame.StartSoloMatch();
            GrabObject fruit = TestGame.SpawnInFront("GrabObject_Fruit");
            // After 61 seconds on the floor, the fruit is gone and a trash item stands in its
            // place.
            TestGame.Play("wait 61");
            Assert.True(fruit == null);
            Assert.NotNull(GameObject.Find("GrabObject_Trash(Clone)"));
        }

        [Fact]
        public void J96_ActivationTriggerTagsModule_DoorTriggerKeepsNearbyPlayer()
        {
            TestGame.StartSoloMatch();
            ModuleEnergyCore core = Nearest<ModuleEnergyCore>(TestGame.P1);
            ActivationTrigger activation = core.GetComponentInChildren<ActivationTrigger>();
            Assert.Equal("Module", activation.tag);
            // The energy core's activation trigger carries the "Module" tag and points back at the
            // core.
            Assert.Same(core, activation.constructable);

            ModuleDoor door = Nearest<ModuleDoor>(TestGame.P1);
            DoorTrigger trigger = door.GetComponentInChildren<DoorTrigger>();
            TestGame.StandAt(door);
            Assert.Same(TestGame.P1, trigger.NearbyPlayer);
            // Moving 5 units along +x takes the player out of the door trigger, which must clear
            // NearbyPlayer within 0.2 seconds.
            TestGame.P1.transform.position += Vector3.right * 5f;
            TestGame.Play("wait 0.2");
            Assert.Null(trigger.NearbyPlayer);
        }
    }
}
