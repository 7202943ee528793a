/*
 * Plays whole solo and weekly-challenge matches through the host: booting, starting from the
 * lobby, advancing time and reading the engine state and the text that Host.Screen reports. The
 * tests cover the match loop's tension and difficulty, room distances and egg seeding, victory and
 * defeat, pausing, disconnection, the post-match achievement screens and the debug and
 * accessibility options. Progress is shared through PlayerPrefs and the progression file, which
 * several tests read after the match ends.
 */
using System.IO;
using System.Linq;
using Photon.Realtime;
using SelvoVik.OutOfSpace.UI;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MatchTests
    {
        /// <summary>
        /// The main menu counts as reached once a MainMenu object exists and the match loop
        /// singleton is gone.
        /// </summary>
        static bool InMainMenu()
        {
            return Object.FindObjectOfType<MainMenu>() != null && LoopManager.Instance == null;
        }

        [Fact]
        public void J9_J84_SoloMatchStartsWithMutationsTheFreeDogAndCreditsOnTheHud()
        {
            TestGame.Boot();
            // With every achievement unlocked, the shop data must hold no item whose id contains
            // "Dog", matching the free dog this test expects.
            AchievementsManager.Instance.UnlocksAllAchievement();
            TestGame.Play(TestGame.SoloLobby);

            var loop = LoopManager.Instance;
            Assert.True(loop.gameStarted);
            Assert.False(loop.gameOver);
            Assert.True(loop.matchTime < 5);
            // Two distinct mutations are expected for the match.
            Assert.Equal(2, loop.matchMutations.Distinct().Count());
            Assert.DoesNotContain(ShopManager.Instance.shopData, d => d.ItemID.Contains("Dog"));
            // Host.Screen gives the visible UI as text, with labels such as "Credits: $ 200", so
            // the assertions match substrings.
            string hud = Host.Screen();
            Assert.Contains("Credits: $ 200", hud);
            Assert.Contains("RoomsAll: 5", hud);
            Assert.Contains("RoomsOn: 0", hud);

            TestGame.Play("wait 25");
            Assert.Contains("Delivered", Host.Screen());
        }

        [Fact]
        public void J10_TensionAndDifficultyFollowTheMatchTime()
        {
            TestGame.StartSoloMatch();
            var loop = LoopManager.Instance;
            // The starting difficulty is saved so that, after a minute, the test can check it was
            // adjusted.
            float difficulty = loop.difficultyAdjustment;

            TestGame.Play("wait 60");

            Assert.True(loop.realTension > 0);
            Assert.NotEqual(difficulty, loop.difficultyAdjustment);
            // The music's tension parameter must equal the normalised real tension, so the loop
            // feeds one value to the audio.
            Assert.Equal(loop.tension.GetNormalizedTension(loop.realTension), AudioManager.GetMusicParameter("Tension Level"));
        }

        [Fact]
        public void J11_OpeningAnAreaSeedsEggsInInactiveRoomsNextToReachableOnes()
        {
            TestGame.StartSoloMatch();
            // Rooms fog over, go inactive and gather dirt; powering the far rooms keeps enough
            // rooms awake for a positive push-back force.
            TestGame.Play("wait 70");
            ShipRoom entrance = RoomManager.Instance.entranceRoom;
            // DistanceFromOtherRooms maps every room to its step count from the entrance, with 0
            // for the entrance itself.
            var distance = entrance.DistanceFromOtherRooms();
            foreach (ShipRoom room in RoomManager.Instance.Rooms.Where(r => distance[r] >= 2))
                TestGame.Store(room.roomCore, "GrabObject_Battery");
            TestGame.Play("wait 1");
            var nextToCrew = RoomManager.Instance.Rooms.Where(r => distance[r] == 1 && r.inactive).ToList();
            Assert.NotEmpty(nextToCrew);
            Assert.True(LoopManager.Instance.pushBackForce > 0);
            // Eggs and enemies are counted together, so eggs that hatch during the waits still
            // count.
            int before = nextToCrew.Sum(r => r.eggsInside.Count + r.enemies.Count);

            // The entrance is reported opened three times, with two seconds between each, to give
            // the seeding time to run.
            for (int i = 0; i < 3; i++)
            {
                RoomManager.Instance.RoomOpened(entrance);
                TestGame.Play("wait 2");
            }

            // More eggs or enemies must now sit in the inactive rooms one step from the entrance.
            Assert.True(nextToCrew.Sum(r => r.eggsInside.Count + r.enemies.Count) > before);
        }

        [Fact]
        public void J12_PoweringEveryRoomWinsAndSavesTheVictory()
        {
            string data = TestGame.Boot();
            TestGame.Play(TestGame.SoloLobby);

            foreach (ShipRoom room in RoomManager.Instance.Rooms)
                TestGame.Store(room.roomCore, "GrabObject_Battery");
            // Powering every room core wins within half a second: the victory screen shows and the
            // game pauses.
            TestGame.Play("wait 0.5");

            Assert.Contains("Victory!", Host.Screen());
            Assert.True(LoopManager.Instance.GamePaused);
            Assert.Contains(AchievementsManager.Instance.achievements, a => a.id == "WinSmallShip" && a.currValue > 0);
            // The victory is in memory and also written to progression-data.oos in the boot's data
            // folder.
            Assert.Contains("WinSmallShip", File.ReadAllText(Path.Combine(data, "progression-data.oos")));
        }

        [Fact]
        public void J12_J3_AWeeklyChallengeWonBeforeIsNotRewardedAgain()
        {
            TestGame.OpenLobby("WinSmallShip", "WinMediumShip", "WinLargeShip");
            TestGame.Play("click WeeklyChallenge", "click StartMatch", "wait 12");
            string seed = ChallengeManager.Instance.challengeSeed.ToString();
            // The challenge's seed is marked as completed before the win, so this win counts as a
            // repeat.
            PlayerPrefs.SetString("challengesCompleted", seed);

            foreach (ShipRoom room in RoomManager.Instance.Rooms)
                TestGame.Store(room.roomCore, "GrabObject_Battery");
            TestGame.Play("wait 0.5");

            Assert.Contains("Victory!", Host.Screen());
            // The completed list stays the same seed, and WinWeeklyChallenge stays at 0, so the
            // repeat is not rewarded.
            Assert.Equal(seed, PlayerPrefs.GetString("challengesCompleted"));
            Assert.Equal(0, AchievementsManager.Instance.achievements.Find(a => a.id == "WinWeeklyChallenge").currValue);
        }

        [Fact]
        public void J13_EveryPlayerFaintingLosesTwoSecondsLater()
        {
            TestGame.StartSoloMatch();
            // Full hunger makes the only player faint.
            TestGame.P1.playerStamina.UpdateHunger(100);

            TestGame.Play("wait 1");
            Assert.True(LoopManager.Instance.gameOver);
            // One second later the match is already over, but the game-over screen is not shown
            // yet.
            Assert.False(UIManager.Instance.IsUIActive<GameOverUI>());

            // After 2.5 seconds in all, the game-over screen is up and the game is paused.
            TestGame.Play("wait 1.5");
            Assert.Contains("Game over", Host.Screen());
            Assert.True(LoopManager.Instance.GamePaused);
        }

        [Fact]
        public void J13_J3_WithTheWeeklyChallengeTheWholeCrewAsleepLoses()
        {
            TestGame.OpenLobby("WinSmallShip", "WinMediumShip", "WinLargeShip");
            TestGame.Play("click WeeklyChallenge");
            Assert.Contains("Don't rest on the floor", Host.Screen());
            TestGame.Play("click StartMatch", "wait 12");
            // A large fatigue amount puts the only player to sleep, and under the weekly challenge
            // a sleeping crew loses.
            TestGame.P1.playerStamina.UpdateFatigue(1000, false, false);

            TestGame.Play("wait 1");
            Assert.True(TestGame.P1.isSleeping);
            Assert.True(LoopManager.Instance.gameOver);
        }

        [Fact]
        public void J13_J3_FaintingInTheWeeklyChallengeEndsTheMatchOnce()
        {
            TestGame.OpenLobby("WinSmallShip", "WinMediumShip", "WinLargeShip");
            TestGame.Play("click WeeklyChallenge", "click StartMatch", "wait 12");
            TestGame.P1.playerStamina.UpdateHunger(100);

            TestGame.Play("wait 3");
            Assert.Contains("Game over", Host.Screen());
            // Three seconds of fainting still count as one played match, so the end of the match
            // runs only once.
            Assert.Equal(1, PlayerPrefs.GetInt("matchesPlayedAllTime"));
        }

        [Fact]
        public void J14_EscapePausesAndThePauseScreenResumes()
        {
            TestGame.StartSoloMatch();

            // Escape pauses, and pressing Start on controller 0 resumes and closes the pause
            // screen.
            TestGame.Play("key Escape", "wait 0.2");
            Assert.True(LoopManager.Instance.GamePaused);
            Assert.Contains("Paused", Host.Screen());

            TestGame.Play("press 0 Start", "wait 0.2");
            Assert.False(LoopManager.Instance.GamePaused);
            Assert.False(UIManager.Instance.IsUIActive<PauseUI>());
        }

        [Fact]
        public void J15_J79_ThePostMatchScreenReturnsToTheMainMenu()
        {
            TestGame.StartSoloMatch();
            // Alpha0 is pressed on both sides of F4, and the Interact press that follows leads to
            // the achievements update screen.
            TestGame.Play("key Alpha0", "key F4", "key Alpha0", "wait 0.5", "press 0 Interact", "wait 0.5");
            Assert.True(UIManager.Instance.IsUIActive<AchievementsUpdateUI>());
            Assert.Contains("Small Ship Cleaned", Host.Screen());
            // Earned cards first, then the ones that only progressed.
            var achieved = Object.FindObjectOfType<AchievementsUpdateUI>().listParent.GetComponentsInChildren<AchievementUIItem>().Select(c => c.achievement.achieved).ToList();
            // Sorting the flags in descending order puts true first; for example, [true, true,
            // false] is unchanged, while [false, true] would fail, so earned cards must lead.
            Assert.Equal(achieved.OrderByDescending(a => a), achieved);
            Assert.Contains(false, achieved);

            // Interact is pressed up to 15 times, three seconds apart, stopping as soon as the
            // main menu is back.
            for (int i = 0; i < 15 && !InMainMenu(); i++)
                TestGame.Play("press 0 Interact", "wait 3");

            Assert.True(InMainMenu());
            // Returning to the menu clears the local player data.
            Assert.Empty(MultiplayerManager.instance.LocalPlayerDatas);
        }

        [Fact]
        public void J79_TheLastEarnedAwardIsConfirmedBeforeBrowsing()
        {
            // Ten reports go in before the match: three PlayFewMatches, its maximum, and seven
            // PlayMoreMatches, so this match earns PlayMoreMatches.
            TestGame.StartSoloMatch("PlayFewMatches", "PlayFewMatches", "PlayFewMatches", "PlayMoreMatches", "PlayMoreMatches",
                "PlayMoreMatches", "PlayMoreMatches", "PlayMoreMatches", "PlayMoreMatches", "PlayMoreMatches");
            TestGame.Play("key Alpha0", "key F4", "key Alpha0", "wait 0.5", "press 0 Interact", "wait 3.6");
            int cards = Object.FindObjectOfType<AchievementsUpdateUI>().listParent.childCount;
            Assert.True(AchievementsManager.Instance.achievements.Find(a => a.id == "PlayMoreMatches").achieved);

            // One Interact per card still leaves the update screen open; the extra press that
            // follows is needed to leave it for the menu.
            for (int i = 0; i < cards; i++)
                TestGame.Play("press 0 Interact", "wait 3.6");
            Assert.True(UIManager.Instance.IsUIActive<AchievementsUpdateUI>());
            TestGame.Play("press 0 Interact", "wait 3");
            Assert.True(InMainMenu());
        }

        [Fact]
        public void J16_ALostConnectionShowsADialogThenTheMainMenu()
        {
            TestGame.StartSoloMatch();
            // The disconnect callback is called directly, and the dialog names the cause it was
            // given.
            LoopManager.Instance.OnDisconnected(DisconnectCause.ClientTimeout);
            TestGame.Play("wait 1");
            Assert.True(LoopManager.Instance.GamePaused);
            Assert.Contains("The connection was lost: ClientTimeout", Host.Screen());

            TestGame.Play("click OK", "wait 1");
            Assert.True(InMainMenu());
        }

        [Fact]
        public void J68_RoomsKnowTheirReachableNeighboursDistancesAndEggs()
        {
            TestGame.StartSoloMatch();
            ShipRoom entrance = RoomManager.Instance.entranceRoom;
            Assert.True(entrance.isSpaceshipEntrance);
            Assert.NotEmpty(entrance.dirtGrid);
            // The entrance room has dirt cells and exactly one outlet.
            Assert.Single(entrance.outlets);

            // Doors are closed: only the room itself is reachable, yet every room has a distance.
            Assert.Equal(new[] { entrance }, entrance.ReachableRooms());
            var distance = entrance.DistanceFromOtherRooms();
            Assert.Equal(RoomManager.Instance.Rooms.Count, distance.Count);
            Assert.Equal(0, distance[entrance]);
            Assert.Contains(distance.Values, d => d == 1);

            // Dirt is added first, and after a second SpawnEgg is run as a coroutine on the spawn
            // manager to lay an egg in the entrance.
            entrance.RandomizeDirt(4);
            TestGame.Play("wait 1");
            SpawnManager.Instance.StartCoroutine(SpawnManager.Instance.SpawnEgg(entrance));
            TestGame.Play("wait 0.5");
            Assert.NotEmpty(entrance.eggsInside);
            // Hatching is given three seconds to turn the eggs into enemies.
            entrance.HatchAllEggs();
            TestGame.Play("wait 3");
            Assert.NotEmpty(entrance.enemies);
        }

        [Fact]
        public void J85_ScreensStartHiddenAndShowByTypeAndInfoById()
        {
            TestGame.StartSoloMatch();
            UIManager ui = UIManager.Instance;
            Assert.False(ui.IsUIActive<PauseUI>());
            Assert.False(ui.IsUIActive<VictoryUI>());
            Assert.False(ui.IsUIActive<DebugOverlayUI>());

            // SetUIActive returns the screen it showed, and GetUI must return that same instance.
            PauseUI pause = ui.SetUIActive<PauseUI>(true);
            Assert.Same(pause, ui.GetUI<PauseUI>());
            Assert.True(pause.gameObject.activeSelf);

            // Info is shown by id, and the screen shows that entry's title and description.
            ui.ShowInfo("Furniture-Dog");
            string screen = Host.Screen();
            Assert.Contains("Title: Dog Bed", screen);
            Assert.Contains("A home for the ship's dog.", screen);
        }

        [Fact]
        public void J86_KeyZeroShowsTheDebugOverlayAndItsCheatsWork()
        {
            TestGame.StartSoloMatch();
            Assert.DoesNotContain("Level Seed", Host.Screen());

            // Alpha0 opens the debug overlay and Alpha6 runs a cheat; credits go from the 200 seen
            // at the start of a match to 300.
            TestGame.Play("key Alpha0", "wait 0.1", "key Alpha6", "wait 0.1");
            string screen = Host.Screen();
            Assert.Contains("fps", screen);
            Assert.Contains("Level Seed: " + Spaceship.Instance.generator.seed, screen);
            Assert.Contains("Room Count: 5", screen);
            Assert.Contains("Credits: $ 300", screen);

            // A second Alpha0 hides the overlay again.
            TestGame.Play("key Alpha0", "wait 0.1");
            Assert.DoesNotContain("Level Seed", Host.Screen());
        }

        [Fact]
        public void J87_ShiftPLogsTheDifficultyOverlay()
        {
            TestGame.StartSoloMatch();
            TestGame.Play("key Alpha0", "wait 1");
            Assert.Contains("Difficulty: " + LoopManager.Instance.difficultyAdjustment, Host.Screen());

            // The log captures output only inside the using block, and Shift is released inside it
            // so later input sees no held key.
            var log = new TestGame.Log();
            using (log)
            {
                StandIn.Keys.Set(KeyCode.LeftShift, true);
                TestGame.Play("key P");
                StandIn.Keys.Set(KeyCode.LeftShift, false);
            }
            // Shift+P must have logged the push-back value.
            Assert.Contains("PushBack: ", log.ToString());
        }

        [Fact]
        public void J97_AccessibilityModeUsesTheEasyValueForTheCrewSize()
        {
            TestGame.Boot();
            // The toggle is clicked three times, which leaves the label at "On".
            TestGame.Play("click Settings", "click AccessibilityMode", "click AccessibilityMode", "click AccessibilityMode");
            Assert.Contains("AccessibilityMode: Accessibility mode: On", Host.Screen());
            TestGame.Play("click CloseSettings");
            TestGame.Play(TestGame.SoloLobby);

            Assert.True(LoopManager.Instance.accessibilityMode);
            // Converting InitialCredits to float gives the value in use, which must equal its EZ1
            // value while accessibility mode is on; here that is 300 credits, against the 200 of a
            // normal match.
            Assert.Equal(GameValues.Instance.InitialCredits.EZ1, (float)GameValues.Instance.InitialCredits);
            Assert.Contains("Credits: $ 300", Host.Screen());
        }
    }
}
