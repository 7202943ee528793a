/*
 * Each frame the first Rewired player, in ReInput's player order, who presses any button takes
 * over the menus; until then player 0 does. The UI input module then reads only that player, and
 * the menu's buttons swap panels by switching objects on and off.
 */
using Rewired;
using Rewired.Integration.UnityUI;
using UnityEngine;

/// <summary>
/// The title menu: the player who presses a button takes control of the menus; Play opens the
/// lobby, and the compendium and settings open from here.
/// </summary>
public class MainMenu : Singleton<MainMenu>
{
    public static bool FromTutorialVictory;

    public GameObject playerSelectUI;
    public GameObject compendiumUI;
    public GameObject settingsUI;
    public GameObject gameCreditsUI;
    public RewiredStandaloneInputModule rewiredInputModule;

    public Player controllingPlayer;

    protected override void Awake()
    {
        base.Awake();
        // Player 0 controls the menus until someone presses a button.
        controllingPlayer = ReInput.players.GetPlayer(0);
    }

    private void Update()
    {
        foreach (Player player in ReInput.players.Players)
        {
            if (player.GetAnyButtonDown())
            {
                SetControllingPlayer(player);
                // When several players press in the same frame, the one earliest in the list wins.
                break;
            }
        }
    }

    private void SetControllingPlayer(Player player)
    {
        controllingPlayer = player;
        if (rewiredInputModule)
            rewiredInputModule.RewiredPlayerIds = new int[] { player.id };
    }

    public void Play()
    {
        AudioManager.PlayUISound(UISound.StandardClick);
        playerSelectUI.SetActive(true);
        gameObject.SetActive(false);
    }

    public void OpenCompendium()
    {
        AudioManager.PlayUISound(UISound.StandardClick);
        compendiumUI.SetActive(true);
        // Switching off the parent also hides this menu, which is its child.
        transform.parent.gameObject.SetActive(false);
    }

    public void OpenSettings()
    {
        AudioManager.PlayUISound(UISound.StandardClick);
        settingsUI.SetActive(true);
        gameObject.SetActive(false);
    }

    public void CloseSettings()
    {
        AudioManager.PlayUISound(UISound.Return);
        settingsUI.SetActive(false);
        gameObject.SetActive(true);
    }
}
