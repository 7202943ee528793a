/*
 * Drives match effects and helpers through the scripted host: each test starts a match, builds or
 * finds the component under test, advances time with Play scripts and inspects the resulting
 * engine state. The assertions read shared singletons such as the camera shaker, the scanner
 * system and the audio event list. Play takes commands such as "key", "press", "axis" and "wait",
 * run in order.
 */
using System.Linq;
using Dragoon.AnimationHelper;
using EZCameraShake;
using FMOD.Studio;
using Photon.Pun;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Effects and helpers in a match (jobs J88-J95), driven through the host.</summary>
    public class EffectTests
    {
        [Fact]
        public void J88_LeftShift_ShakesTheCameraOnce()
        {
            TestGame.StartSoloMatch();
            // A single shake instance must exist after the key press, with a magnitude of 2.
            TestGame.Play("key LeftShift", "wait 0.1");
            Assert.Equal(2f, CameraShaker.Instance.ShakeInstances.Single().Magnitude);
        }

        /// <summary>The silent shake must outlive its instant fade-out until a player walks in.</summary>
        [Fact]
        public void J88_ShakeOnTrigger_ShakesWhileAPlayerIsInside()
        {
            TestGame.StartSoloMatch();
            var zone = new GameObject("Zone");
            // The zone is placed 10 units to the side, so the player starts outside the trigger.
            zone.transform.position = TestGame.P1.transform.position + new Vector3(10, 0, 0);
            zone.AddComponent<BoxCollider>().isTrigger = true;
            zone.AddComponent<ShakeOnTrigger>();
            // The player waits outside first, so the shake has already faded out silently before
            // anyone enters.
            TestGame.Play("wait 0.2");
            TestGame.P1.transform.position = zone.transform.position;
            TestGame.Play("wait 1.2");
            // After 1.2 seconds inside, the one shake instance must be in the Sustained state, not
            // faded or removed.
            Assert.Equal(CameraShakeState.Sustained, CameraShaker.Instance.ShakeInstances.Single().CurrentState);
        }

        [Fact]
        public void J89_SecondPlayerWalksAway_BubbleShowsTheFirst()
        {
            TestGame.StartDuoMatch();
            Bubbles bubbles = Object.FindObjectOfType<Bubbles>();
            // In a duo match the bubble tracks the second local character, so the first player is
            // the one it shows.
            Assert.Same(MultiplayerManager.instance.localPlayerCharacters[1], bubbles.localPlayer);
            Assert.False(bubbles.backgroundImage.gameObject.activeSelf);
            // The bubble background is hidden while the players are together; the axis command
            // moves a player, and after 0.2 seconds the bubble appears tinted with player one's
            // colour.
            TestGame.Play("axis 1 0 1 4", "wait 0.2");
            Assert.True(bubbles.backgroundImage.gameObject.activeSelf);
            Assert.Equal(TestGame.P1.playerIdColors[TestGame.P1.playerData.ColorId], bubbles.backgroundImage.color);
        }

        [Fact]
        public void J90_StartScanner_RingGrowsFiveUnitsPerSecond()
        {
            TestGame.StartSoloMatch();
            ScannerEffectSystem.Instance.StartScanner(TestGame.P1.transform.position);
            TestGame.Play("wait 2");
            // Two seconds at five units per second gives a distance of about 10; the range of ±0.5
            // leaves room for frame timing.
            Assert.InRange(ScannerEffectSystem.Instance.ScanDistance, 9.5f, 10.5f);
        }

        [Fact]
        public void J91_KeyZero_FlipsTheOverlayAndRemembersIt()
        {
            TestGame.StartSoloMatch();
            GameObject overlay = Object.FindObjectOfType<ActivateControllerOverlay>().controllerOverlayObject;
            // Each Alpha0 press flips the overlay; the first press also stores 1 under
            // ShowControllerOverlay in PlayerPrefs.
            TestGame.Play("key Alpha0", "wait 0.1");
            Assert.True(overlay.activeSelf);
            Assert.Equal(1, PlayerPrefs.GetInt("ShowControllerOverlay", 0));
            TestGame.Play("key Alpha0", "wait 0.1");
            Assert.False(overlay.activeSelf);
        }

        [Fact]
        public void J92_InstantiateObject_SpawnsAStainThatDestroysItself()
        {
            TestGame.StartSoloMatch();
            var helper = new GameObject("Helper").AddComponent<InstantiationHelper>();
            // The helper's object list holds one prefab, so InstantiateObject spawns that stain.
            helper.obj = new[] { Resources.Load<GameObject>("ExplosionDirt-Micro") };
            helper.InstantiateObject();
            TestGame.Play("wait 0.5");
            Assert.NotNull(Object.FindObjectOfType<DestroySelf>());
            // About 1.5 seconds after spawning, no DestroySelf is left, so the stain has removed
            // itself.
            TestGame.Play("wait 1");
            Assert.Null(Object.FindObjectOfType<DestroySelf>());
        }

        [Fact]
        public void J93_ItemStoredInTheRecycler_PiecesTakeItsTexture()
        {
            TestGame.StartSoloMatch();
            var recycler = TestGame.Spawn<ModuleRobotics>("Workstation_Robotics", new Vector3(14, 0, 18));
            var fruit = TestGame.GrabNew("GrabObject_Fruit");
            TestGame.StandAt(recycler);
            TestGame.Play("press 0 Interact", "wait 0.5");
            Assert.Same(fruit, recycler.StoredItem);
            // sharedMaterial is read on both sides because Renderer.material would hand each
            // renderer its own copy and the references could never match.
            Texture texture = fruit.GetComponentInChildren<MeshRenderer>().sharedMaterial.mainTexture;
            Assert.NotNull(texture);
            // The particle renderer must use the very same texture object as the stored fruit, not
            // an equal one.
            Assert.Same(texture, recycler.GetComponentInChildren<ParticleSystemRenderer>().sharedMaterial.mainTexture);
        }

        [Fact]
        public void J94_FollowPlayer_AgentChasesThePlayer()
        {
            TestGame.StartSoloMatch();
            var follower = new GameObject("Follower");
            follower.transform.position = TestGame.P1.transform.position + new Vector3(6, 0, 0);
            // The agent starts 6 units away at speed 3, so after one second it must have closed at
            // least 2 units to end under 4.
            follower.AddComponent<NavMeshAgent>().speed = 3;
            follower.AddComponent<FollowPlayer>();
            TestGame.Play("wait 1");
            Assert.True(Vector3.Distance(follower.transform.position, TestGame.P1.transform.position) < 4f);
        }

        [Fact]
        public void J95_Bark_PlaysTheBarkTwiceQuarterSecondApart()
        {
            TestGame.StartSoloMatch();
            const string bark = "event:/06_Items/03_Minor_Items/05_Dog/dog_alien";
            var dog = PhotonNetwork.InstantiateSceneObject("Pet_Dog", new Vector3(14, 0, 18), Quaternion.identity);
            dog.GetComponentInChildren<DogBarkTrigger>().Bark();
            // Right after Bark, exactly one playing instance of the bark event exists.
            Assert.Single(EventInstance.Existing, i => i.path == bark && i.playing);
            TestGame.Play("wait 0.3");
            // By 0.3 seconds a second playing instance has joined, so the second bark came within
            // a quarter second or so.
            Assert.Equal(2, EventInstance.Existing.Count(i => i.path == bark && i.playing));
        }
    }
}
