/*
 * Walks the main menu and its screens through the scripted host: booting, opening the lobby with
 * some achievements reported, then clicking or pressing controls and checking lobby state, Photon
 * room state, PlayerPrefs and the screen text. Lobby tests go from local player joins and ship
 * size rules to matchmaking, privacy, invites, kicks, idle timeouts and the countdown that loads
 * the game scene. Menu-screen tests cover the compendium, the credits and their music, dialog
 * windows and the settings tabs.
 */
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using Photon.Pun;
using Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The main menu, the lobby (J1-J8) and the menu screens (J80-J83), through the host.</summary>
    public class MenuTests
    {
        /// <summary>
        /// Opens the lobby with the given achievements reported and returns its player select
        /// screen.
        /// </summary>
        static PlayerSelectUI OpenLobby(params string[] achievements)
        {
            TestGame.OpenLobby(achievements);
            return Object.FindObjectOfType<PlayerSelectUI>();
        }

        [Fact]
        public void J1_TheLobbyOpensWithTheMenuPlayerAndTheSavedShipSize()
        {
            TestGame.Boot();
            AchievementsManager.Instance.ReportAchievement("WinSmallShip");
            PlayerPrefs.SetString("shipSize", "MEDIUM");
            // Controller 1 joins from the menu, so the lobby's one player uses controller 1.
            TestGame.Play("press 1 Interact", "click Play", "wait 0.5");

            var lobby = Object.FindObjectOfType<PlayerSelectUI>();
            Assert.Equal(1, Assert.Single(lobby.players).ControllerId);
            // With only the small-ship win reported, LARGE is missing from the sizes, and the
            // saved MEDIUM is the selected value.
            Assert.Equal(new[] { "SMALL", "MEDIUM", "ANY" }, lobby.shipSizeCarousel.values);
            Assert.Contains("Value: MEDIUM", Host.Screen());
            Assert.StartsWith("Weekly Challenge #", lobby.challengeBaloonTitle.text);
            Assert.False(PhotonNetwork.IsConnected);
        }

        [Fact]
        public void J2_LocalPlayersJoinPickHeadsAndLeave()
        {
            // Three PlayFewMatches reports earn the Fox head award, so the joining player can pick
            // Fox.
            var lobby = OpenLobby("PlayFewMatches", "PlayFewMatches", "PlayFewMatches");
            TestGame.Play("press 1 Interact", "wait 0.2", "press 1 CategoryRight", "wait 0.2");
            Assert.Equal(2, lobby.players.Count);
            Assert.Contains("ConfirmLabel: Player 2", Host.Screen());
            Assert.Equal("Fox", lobby.players[1].HeadId);

            // When controller 0 leaves, the remaining player, on controller 1, becomes the
            // controlling player.
            TestGame.Play("press 0 Cancel", "wait 0.2");
            Assert.Equal(1, Assert.Single(lobby.players).ControllerId);
            Assert.Equal(1, MainMenu.Instance.controllingPlayer.id);

            // When the last player cancels, the lobby closes, and after 1.5 seconds the main menu
            // shows.
            TestGame.Play("press 1 Cancel", "wait 1.5");
            Assert.False(lobby.gameObject.activeSelf);
            Assert.Contains("[MainMenu]", Host.Screen());
        }

        [Fact]
        public void J3_TheWeeklyChallengeForcesALargeShip()
        {
            var lobby = OpenLobby("WinSmallShip", "WinMediumShip", "WinLargeShip");
            // One click on RightArrow moves the size from SMALL to MEDIUM.
            TestGame.Play("click RightArrow");
            Assert.Equal("MEDIUM", lobby.shipSizeCarousel.GetCurrentValue());

            TestGame.Play("click WeeklyChallenge");
            Assert.True(lobby.challengeToggle.isOn);
            Assert.Equal("LARGE", lobby.shipSizeCarousel.GetCurrentValue());
            // With the challenge on, the size is locked at LARGE and a click on RightArrow reports
            // false.
            Assert.False(Host.Click("RightArrow"));
            Assert.Contains("ChallengeText: Clean a large ship", Host.Screen());
        }

        [Fact]
        public void J4_OnlineRoomTurnsPrivatePublicAndOffline()
        {
            var lobby = OpenLobby();
            // Matchmaking joins a room that is visible, then the test makes it private, public
            // again and finally offline.
            TestGame.Play("click StartMatchmaking", "wait 0.2");
            Assert.Equal(NetworkStatus.JoinedRoom, lobby.networkStatus);
            Assert.True(PhotonNetwork.CurrentRoom.IsVisible);

            TestGame.Play("click MakePrivate", "wait 0.1");
            Assert.False(PhotonNetwork.CurrentRoom.IsVisible);
            Assert.Contains("OfflineModeText: Private game", Host.Screen());
            TestGame.Play("click MakePublic", "wait 0.1");
            Assert.True(PhotonNetwork.CurrentRoom.IsVisible);

            TestGame.Play("click GoOffline", "wait 0.2");
            Assert.Equal(NetworkStatus.Disconnected, lobby.networkStatus);
            Assert.False(PhotonNetwork.IsConnected);
            Assert.Contains("OfflineModeText: Local game", Host.Screen());
        }

        [Fact]
        public void J5_FriendListOpensAndAConfirmedKickDisconnectsThePlayer()
        {
            var lobby = OpenLobby();
            TestGame.Play("click InviteFriends");
            Assert.True(lobby.friendInviteWindow.gameObject.activeSelf);
            TestGame.Play("press 0 Cancel");
            Assert.False(lobby.friendInviteWindow.gameObject.activeSelf);

            // With one client the slot's player is this client, so it is the one disconnected.
            TestGame.Play("click StartMatchmaking", "wait 0.2");
            // Kicking opens a confirmation dialog, and the disconnect happens only after Yes.
            lobby.KickPlayer(0);
            TestGame.Play("wait 0.5");
            Assert.Contains("Title: Kick player", Host.Screen());
            TestGame.Play("click Yes", "wait 0.2");
            Assert.Equal(NetworkStatus.Disconnected, lobby.networkStatus);
            Assert.False(PhotonNetwork.IsConnected);
        }

        [Fact]
        public void J5_AChosenFriendIsInvitedToAPrivateRoom()
        {
            var lobby = OpenLobby();
            // A friend is added to the list by hand, so the invite window has a name to click.
            lobby.friendInviteWindow.friends.Add("Alice");
            var log = new TestGame.Log();
            using (log)
                TestGame.Play("click InviteFriends", "click Alice", "wait 0.5");

            Assert.Equal(NetworkStatus.JoinedRoom, lobby.networkStatus);
            Assert.False(PhotonNetwork.CurrentRoom.IsVisible);
            // Inviting creates a private room, and the log records the invite with that room's
            // name.
            Assert.Contains("Invite sent to Alice: " + PhotonNetwork.CurrentRoom.Name, log.ToString());
        }

        [Fact]
        public void J6_ReadyPlayersCountDownAndAskForTheGameScene()
        {
            var lobby = OpenLobby();
            TestGame.Play("click StartMatch", "wait 3");
            // Three seconds after StartMatch, the only player is ready and the countdown text
            // shows.
            Assert.True(lobby.playerUIs[0].isReady);
            Assert.Contains("ContinueText: Game starting in", Host.Screen());

            TestGame.Play("click CancelCountdown", "wait 0.5");
            Assert.False(lobby.playerUIs[0].isReady);
            Assert.Contains("StartMatch: Ready", Host.Screen());

            TestGame.Play("click StartMatch");
            // Frames run one at a time, up to 900, until the game scene has loaded.
            for (int i = 0; i < 900 && !SceneManager.GetSceneByName("1_Game").isLoaded; i++)
                StandIn.Engine.Frame();
            Assert.True(SceneManager.GetSceneByName("1_Game").isLoaded);
            // The started room carries the ship size and an int seed as custom properties.
            Assert.Equal("SMALL", PhotonNetwork.CurrentRoom.CustomProperties["shipSize"]);
            Assert.IsType<int>(PhotonNetwork.CurrentRoom.CustomProperties["seed"]);
        }

        [Fact]
        public void J7_IdleOnlineLobbyWarnsThenGoesOfflineAndBackLeavesTheLobby()
        {
            var lobby = OpenLobby();
            // An offline lobby shows no idle dialog even after 151 seconds.
            TestGame.Play("wait 151");
            Assert.Null(Object.FindObjectOfType<DialogWindow>());

            TestGame.Play("click StartMatchmaking", "wait 155");
            Assert.Contains("Title: Are you still there?", Host.Screen());
            // Thirty seconds after the warning, an unanswered lobby goes offline and explains why.
            TestGame.Play("wait 30");
            Assert.Equal(NetworkStatus.Disconnected, lobby.networkStatus);
            Assert.Contains("You were disconnected for being inactive.", Host.Screen());

            TestGame.Play("click OK", "click BackToMenu", "wait 1.5");
            Assert.False(lobby.gameObject.activeSelf);
            Assert.True(MainMenu.Instance.gameObject.activeInHierarchy);
        }

        [Fact]
        public void J8_OnlineLobbyShowsRegionGameTypeHostAndWaits()
        {
            var lobby = OpenLobby();
            TestGame.Play("click StartMatchmaking", "wait 0.2");
            string screen = Host.Screen();
            // The region line must carry a ping in milliseconds, whatever its value.
            Assert.Matches(@"RegionText: Region: Europe \( \d+ ms \)", screen);
            Assert.Contains("OfflineModeText: Public game", screen);
            Assert.Contains("ContinueText: Waiting for at least one player", screen);
            Assert.True(lobby.playerUIs[0].managerImage.gameObject.activeSelf);
            // Alone in an online room, the manager badge shows and the start button cannot be
            // used.
            Assert.False(lobby.buttonStartMatch.GetComponent<Button>().interactable);
        }

        [Fact]
        public void J80_CompendiumPagesAndCreditsOnceAllIsDone()
        {
            TestGame.Boot();
            TestGame.Play("click Compendium", "wait 0.2", "press 0 NavigateRight", "wait 0.5");
            var compendium = Object.FindObjectOfType<CompendiumUI>();
            // There is one bullet per page, and one step to the right moves the list to x = -400,
            // checked to one decimal place.
            Assert.Equal(compendium.bulletParent.childCount, compendium.listParent.childCount);
            Assert.Equal(-400f, compendium.listParent.localPosition.x, 1);
            Assert.False(compendium.creditsButton.activeSelf);

            // Six passes set each achievement to its maximum; a locked achievement is held below
            // its maximum, so a single pass could leave some of them unfinished.
            for (int pass = 0; pass < 6; pass++)
                foreach (Achievement a in AchievementsManager.Instance.achievements)
                    AchievementsManager.Instance.SetValueAchievement(a.id, a.maxValue);
            TestGame.Play("click Close", "click Compendium", "click CreditsButton");
            // Clicking the credits button records in PlayerPrefs that the credits were viewed.
            Assert.Equal(1, PlayerPrefs.GetInt("ViewedGameCredits"));
            Assert.Contains("[Credits]", Host.Screen());
        }

        [Fact]
        public void J81_CreditsScrollWithTheGameplayMusicAndCancelHeldBringsBackTheMenu()
        {
            TestGame.Boot();
            MainMenu.Instance.gameCreditsUI.SetActive(true);
            TestGame.Play("wait 50");
            float y = MainMenu.Instance.gameCreditsUI.GetComponent<CreditsUI>().scrollable.localPosition.y;
            // After 50 seconds the credits have scrolled to between 700 and 1000, and the main
            // menu stays hidden.
            Assert.InRange(y, 700f, 1000f);
            Assert.DoesNotContain("[MainMenu]", Host.Screen());
            Assert.Equal(new[] { "event:/01_Music/Gameplay" }, PlayingMusic());

            // Holding Cancel for 1.1 seconds closes the credits and switches the music back to the
            // menu theme.
            TestGame.Play("hold 0 Cancel 1.1");
            Assert.False(MainMenu.Instance.gameCreditsUI.activeSelf);
            Assert.Contains("[MainMenu]", Host.Screen());
            Assert.Equal(new[] { "event:/01_Music/Main Menu" }, PlayingMusic());

            // Opened again, the credits run their full time.
            MainMenu.Instance.gameCreditsUI.SetActive(true);
            TestGame.Play("wait 60");
            Assert.True(MainMenu.Instance.gameCreditsUI.activeSelf);
        }

        /// <summary>
        /// Paths of the music events now playing, found by their path prefix.
        /// </summary>
        static string[] PlayingMusic()
        {
            return EventInstance.Existing.Where(i => i.playing && i.path.StartsWith("event:/01_Music/")).Select(i => i.path).ToArray();
        }

        [Fact]
        public void J82_DialogFadesInAndCancelRunsTheBackButton()
        {
            TestGame.Boot();
            string pressed = null;
            // No is the default back button, so Cancel runs its callback.
            var window = DialogWindow.Open("Title", "Text", new List<DialogButton>
            {
                new DialogButton { text = "Yes", callback = () => pressed = "yes" },
                new DialogButton { text = "No", defaultBackBtn = true, callback = () => pressed += "no" }
            });
            TestGame.Play("wait 0.5");
            Assert.Equal(1f, window.canvasGroup.alpha);
            Assert.Contains("Label: Yes", Host.Screen());

            // Cancel is pressed twice, but pressed ends as "no" and not "nono", so the callback
            // runs only once.
            TestGame.Play("press 0 Cancel", "wait 0.1", "press 0 Cancel", "wait 1");
            Assert.Equal("no", pressed);
            // The comparison uses Unity's overloaded ==, so a destroyed window counts as null.
            Assert.True(window == null);
        }

        [Fact]
        public void J83_SettingsTabsSwitchAndOpenTheMapper()
        {
            TestGame.Boot();
            TestGame.Play("click Settings", "wait 0.1");
            var settings = Object.FindObjectOfType<SettingsTabs>();
            // The settings screen opens with the accessibility toggle selected.
            Assert.Equal("AccessibilityMode", UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name);

            // CategoryRight switches to the controls tab and moves the selection to Remap.
            TestGame.Play("press 0 CategoryRight");
            Assert.True(settings.controlsTab.activeSelf);
            Assert.False(settings.settingsTab.activeSelf);
            Assert.Equal("Remap", UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name);

            // Remap instantiates the input mapper, found by its clone name.
            TestGame.Play("click Remap");
            Assert.NotNull(GameObject.Find("InputMapper(Clone)"));
        }
    }
}
