/*
 * Builds the main menu scene in code. Each object is made inactive, its fields are filled in, and
 * only then is it switched on, so every component wakes with its references already set. The
 * managers are made on the first load only and kept across scene loads, and later loads reuse
 * them. MainMenu is given the settings, credits, compendium and lobby objects, which stay
 * inactive, along with three buttons of its own and the Back button in settings.
 */
using Rewired.Integration.UnityUI;
using UnityEngine;
using UnityEngine.EventSystems;
using static Start.SceneKit;

namespace Start
{
    /// <summary>
    /// What the "0_MainMenu" scene holds: the managers that live across scenes (made once), the
    /// main menu, settings, credits, compendium and the lobby.
    /// </summary>
    public static class MainMenuScene
    {
        public static void Build()
        {
            // The managers are built only while MultiplayerManager.instance is null, so loading
            // this scene again does not build a second set.
            if (MultiplayerManager.instance == null)
                BuildManagers();
            AddAchievements(null).SetActive(true);

            var menus = Obj("Menus", null, false);
            var mainMenu = Add<MainMenu>("MainMenu", menus.transform);
            var settings = BuildSettings(menus.transform);
            var credits = Add<CreditsUI>("Credits", menus.transform);
            credits.scrollable = Obj("Scroll", credits.transform).transform;
            Label("Text", credits.scrollable, "Credits");

            var canvas = Obj("Canvas", null, false);
            var compendium = BuildCompendium(canvas.transform);
            var lobby = PlayerSelect.Build(canvas.transform);

            mainMenu.playerSelectUI = lobby.gameObject;
            mainMenu.compendiumUI = compendium.gameObject;
            mainMenu.settingsUI = settings.gameObject;
            mainMenu.gameCreditsUI = credits.gameObject;
            // FindObjectOfType only sees active objects, so this relies on the EventSystem from
            // BuildManagers being active by now, whether it was built in this call or kept from
            // the first load.
            mainMenu.rewiredInputModule = Object.FindObjectOfType<RewiredStandaloneInputModule>();
            Label("Title", mainMenu.transform, "Main Menu");
            Btn("Play", mainMenu.transform, mainMenu.Play, "Play");
            Btn("Compendium", mainMenu.transform, mainMenu.OpenCompendium, "Compendium");
            Btn("Settings", mainMenu.transform, mainMenu.OpenSettings, "Settings");
            Btn("CloseSettings", settings.transform, mainMenu.CloseSettings, "Back");

            // Menus and Canvas are switched on last. Settings, credits, compendium and lobby were
            // made inactive by Add and stay hidden, so MainMenu is the only one shown.
            mainMenu.gameObject.SetActive(true);
            menus.SetActive(true);
            canvas.SetActive(true);
        }

        private static void BuildManagers()
        {
            var managers = Obj("Managers", null, false);
            // DontDestroyOnLoad applies to root objects, which is why Managers is made without a
            // parent.
            Object.DontDestroyOnLoad(managers);
            Add<Localization>("Localization", managers.transform).gameObject.SetActive(true);
            Add<MultiplayerManager>("MultiplayerManager", managers.transform);
            Add<NetworkConnect>("NetworkConnect", managers.transform);
            Add<FriendInviteListener>("FriendInviteListener", managers.transform);
            Add<ScreenFadeManager>("ScreenFadeManager", managers.transform).gameObject.AddComponent<CanvasGroup>();
            Add<ChallengeManager>("ChallengeManager", managers.transform).challengePool.Add(Resources.Load<Challenge>("Challenges/DontRestOnTheFloor"));
            Add<EventSystem>("EventSystem", managers.transform).gameObject.AddComponent<RewiredStandaloneInputModule>();
            Add<InitializeInputSettings>("InputSettings", managers.transform);
            // Children are switched on while their parent is still inactive, so none of them wakes
            // until the parent is activated below. By then every field, pool entry and added
            // component is in place.
            foreach (Transform child in managers.transform)
                child.gameObject.SetActive(true);
            managers.SetActive(true);
        }

        private static SettingsTabs BuildSettings(Transform parent)
        {
            var settings = Add<SettingsTabs>("Settings", parent);
            settings.settingsTab = Obj("SettingsTab", settings.transform);
            settings.settingsText = Label("SettingsText", settings.transform, "Settings");
            // The button is made without a listener; the AccessibilityModeSetting added to it then
            // supplies Switch as its onClick.
            var accessibility = Btn("AccessibilityMode", settings.settingsTab.transform, null, "Accessibility mode");
            accessibility.onClick.AddListener(accessibility.gameObject.AddComponent<AccessibilityModeSetting>().Switch);
            settings.settingsFirstItem = accessibility;
            // ControlsTab starts inactive while SettingsTab is active, so the settings tab shows
            // first.
            settings.controlsTab = Obj("ControlsTab", settings.transform, false);
            settings.controlsText = Label("ControlsText", settings.transform, "Controls");
            settings.controlsFirstItem = Btn("Remap", settings.controlsTab.transform, settings.OpenMapper, "Remap controls");
            settings.mapperPrefab = Resources.Load<GameObject>("UI/InputMapper");
            Btn("SettingsTabButton", settings.transform, settings.SettingsTab, "Settings tab");
            Btn("ControlsTabButton", settings.transform, settings.ControlsTab, "Controls tab");
            return settings;
        }

        private static CompendiumUI BuildCompendium(Transform parent)
        {
            var compendium = Add<CompendiumUI>("Compendium", parent);
            compendium.uiItemPrefab = Resources.Load<GameObject>("UI/AchievementUIItem");
            compendium.listParent = Obj("List", compendium.transform).transform;
            compendium.uiBulletPointPrefab = Resources.Load<GameObject>("UI/BulletPoint");
            compendium.bulletParent = Obj("Bullets", compendium.transform).transform;
            compendium.offsetAmountPerUIItem = -400;
            compendium.creditsButton = Btn("CreditsButton", compendium.transform, compendium.ShowCredits, "Credits").gameObject;
            Btn("Close", compendium.transform, compendium.CloseWindow, "Back");
            return compendium;
        }
    }
}
