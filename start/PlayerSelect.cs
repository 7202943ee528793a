/*
 * Builds the lobby's PlayerSelectUI in code and fills every field it reads: labels, effect
 * objects, eight friend buttons, the ship-size carousel, the match buttons, the challenge toggle
 * and balloon, and four player slots. The component's object comes from Add, so it is inactive and
 * is returned that way; its parent and MainMenu decide when it shows. Each slot holds a player
 * model with a single MeshRenderer and a Heads object with one inactive child per entry of Heads.
 */
using System.Collections.Generic;
using System.Reflection;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Start.SceneKit;

namespace Start
{
    /// <summary>
    /// The lobby screen of "0_MainMenu": PlayerSelectUI with its four player slots, buttons, the
    /// ship-size carousel, the challenge toggle and balloon, the friend window and loading screen.
    /// </summary>
    public static class PlayerSelect
    {
        /// <summary>
        /// Each entry becomes a child name under every slot's Heads object, in this order.
        /// </summary>
        public static readonly string[] Heads = { "Character", "Astronaut", "Slug", "Bucket", "Fox", "Shark", "Sloth" };

        public static PlayerSelectUI Build(Transform parent)
        {
            var ui = Add<PlayerSelectUI>("PlayerSelect", parent);
            ui.gameObject.AddComponent<PhotonView>();
            Transform t = ui.transform;

            ui.continueText = Localized("ContinueText", t);
            ui.offlineModeText = Localized("OfflineModeText", t);
            ui.notificationText = Label("NotificationText", t);
            ui.notificationImage = (RectTransform)Img("Notification", t).transform;
            ui.regionText = Label("RegionText", t);
            ui.playersInfo = Obj("PlayersInfo", t);
            ui.scenarioVFXManager = Obj("Scenario", t).AddComponent<CharacterSelectionVFXManager>();
            ui.scenarioVFXManager.loadingFX = Obj("LoadingFX", ui.scenarioVFXManager.transform, false);
            ui.scenarioVFXManager.warpFX = Obj("WarpFX", ui.scenarioVFXManager.transform, false);
            ui.scenarioVFXManager.jumpFX = Obj("JumpFX", ui.scenarioVFXManager.transform, false);
            ui.friendInviteWindow = Add<FriendInviteUI>("FriendInvite", t);
            // slot copies i because a lambda captures the loop variable itself; with i, every
            // button would call ChooseFriend(8) once the loop ends. With the copy, Friend1 to
            // Friend8 call ChooseFriend(0) to ChooseFriend(7).
            for (int i = 0; i < 8; i++)
            {
                int slot = i;
                ui.friendInviteWindow.friendButtons.Add(Btn("Friend" + (i + 1), ui.friendInviteWindow.transform, () => ui.friendInviteWindow.ChooseFriend(slot)));
            }
            ui.loadingUI = Add<LoadingUI>("Loading", t);
            Label("LoadingText", ui.loadingUI.transform, "Loading...");
            ui.playerMaterials = new List<Material>();
            // Materials Player0 to Player3 are loaded in index order, one for each slot.
            for (int i = 0; i < 4; i++)
                ui.playerMaterials.Add(Resources.Load<Material>("Materials/Player" + i));

            ui.buttonWeeklyChallenge = Btn("WeeklyChallenge", t, ui.ToggleWeeklyChallenge, "Weekly challenge").gameObject;
            ui.buttonShipSize = Btn("ShipSize", t, null, "Ship size").gameObject;
            // The carousel is built inactive and activated only once valueText and both arrows
            // exist, so CarouselUI wakes complete. The ShipSize button itself has no listener.
            var carouselObj = Obj("[CTN] Carousel", ui.buttonShipSize.transform, false);
            ui.shipSizeCarousel = carouselObj.AddComponent<CarouselUI>();
            ui.shipSizeCarousel.valueText = Label("Value", carouselObj.transform);
            Btn("LeftArrow", carouselObj.transform, ui.shipSizeCarousel.InputLeft, "<");
            Btn("RightArrow", carouselObj.transform, ui.shipSizeCarousel.InputRight, ">");
            carouselObj.SetActive(true);
            ui.buttonStartMatchmaking = Btn("StartMatchmaking", t, ui.StartMatchmaking, "Play online").gameObject;
            ui.buttonCancelMatchmaking = Btn("CancelMatchmaking", t, ui.CancelMatchmaking, "Cancel search").gameObject;
            ui.buttonGoOffline = Btn("GoOffline", t, ui.MakeOffline, "Go offline").gameObject;
            ui.buttonMakePrivate = Btn("MakePrivate", t, ui.MakePrivate, "Make private").gameObject;
            ui.buttonMakePublic = Btn("MakePublic", t, ui.MakePublic, "Make public").gameObject;
            ui.buttonInviteFriends = Btn("InviteFriends", t, ui.InviteFriend, "Invite friends").gameObject;
            // With no label text, Btn falls back to the name, so this button's label starts as
            // "StartMatch".
            ui.buttonStartMatch = Btn("StartMatch", t, ui.StartMatch).gameObject;
            ui.buttonBackToMenu = Btn("BackToMenu", t, ui.BackToMainMenuButton, "Back").gameObject;
            // BackToSelection sits inside the friend window, so it is shown only while that window
            // is active.
            ui.buttonBackToSelection = Btn("BackToSelection", ui.friendInviteWindow.transform, ui.CloseFriendList, "Back").gameObject;
            ui.buttonCancelCountdown = Btn("CancelCountdown", t, ui.CancelCountdown, "Cancel").gameObject;

            ui.challengeToggle = Obj("ChallengeToggle", t).AddComponent<Toggle>();
            ui.challengeBalloon = Obj("ChallengeBalloon", t);
            ui.challengeBaloonTitle = ui.challengeBalloon.AddComponent<TextMeshProUGUI>();
            ui.challengeBaloonText = Label("ChallengeText", ui.challengeBalloon.transform);
            ui.challengeButtonHighlightColor = new Color(1f, 0.8f, 0.2f);
            ui.challengeButtonBGColor = new Color(0.9f, 0.6f, 0.1f);
            ui.originalButtonColor = Color.white;

            // Slots are added in order, so playerUIs[0] is Slot1 and its kick button calls
            // KickPlayer(0).
            for (int i = 0; i < 4; i++)
                ui.playerUIs.Add(BuildSlot(t, i, ui));
            return ui;
        }

        private static PlayerSelectUI.PlayertUI BuildSlot(Transform parent, int index, PlayerSelectUI ui)
        {
            var slot = new PlayerSelectUI.PlayertUI();
            slot.playerSelectUI = Obj("Slot" + (index + 1), parent);
            Transform t = slot.playerSelectUI.transform;
            slot.confirmLabel = Localized("ConfirmLabel", t);
            slot.leftArrow = Obj("LeftArrow", t);
            slot.rightArrow = Obj("RightArrow", t);
            // index is a parameter, fresh for each call, so this lambda needs no copy. Kick1 to
            // Kick4 all read "Kick", so a script has to click them by name. The icon is hidden
            // right after Btn activates it.
            slot.kickIcon = Btn("Kick" + (index + 1), t, () => ui.KickPlayer(index), "Kick").gameObject;
            slot.kickIcon.SetActive(false);
            // The ready and host images and the model all start hidden.
            slot.readyImage = Img("Ready", t, false);
            slot.managerImage = Img("Host", t, false);
            slot.playerModel = Obj("Model", t, false);
            slot.playerRenderers = new List<Renderer> { slot.playerModel.AddComponent<MeshRenderer>() };
            var heads = Obj("Heads", slot.playerModel.transform);
            foreach (string head in Heads)
                Obj(head, heads.transform, false);
            // headsParent is non-public, so it is set through reflection. If PlayertUI has no such
            // instance field, GetField returns null and SetValue throws NullReferenceException.
            typeof(PlayerSelectUI.PlayertUI).GetField("headsParent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(slot, heads.transform);
            return slot;
        }
    }
}
