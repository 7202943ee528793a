/*
 * Switches a settings menu between a settings tab and a controls tab. A CategoryLeft or
 * CategoryRight press by any Rewired player picks the settings or the controls tab. Each switch
 * recolors the tab labels, selects the tab's first item and stores it as the default button in
 * InitializeInputSettings.
 */
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SettingsTabs : MonoBehaviour
{
    public GameObject settingsTab;
    public TextMeshProUGUI settingsText;
    public Selectable settingsFirstItem;
    public GameObject controlsTab;
    public GameObject mapperPrefab;
    public TextMeshProUGUI controlsText;
    public Selectable controlsFirstItem;
    public Color disabledColor;

    private bool justEnabled;
    private InitializeInputSettings inputSettings;

    private void Update()
    {
        // Left is checked first, so it wins if both are pressed in the same frame.
        if (LeftCategoryPressed())
        {
            SettingsTab();
        }
        else if (RightCategoryPressed())
        {
            ControlsTab();
        }

        // Done in the first Update after enabling, this selects the first item of whichever tab is
        // already active, without changing label colors.
        if (justEnabled)
        {
            justEnabled = false;

            if (controlsTab.activeInHierarchy)
            {
                inputSettings.defaultButton = controlsFirstItem;
                controlsFirstItem.Select();
                controlsFirstItem.OnSelect(null);
            }
            else if (settingsTab.activeInHierarchy)
            {
                inputSettings.defaultButton = settingsFirstItem;
                settingsFirstItem.Select();
                settingsFirstItem.OnSelect(null);
            }
        }
    }

    private void OnEnable()
    {
        // An InitializeInputSettings must exist in the scene, since every tab switch writes its
        // defaultButton.
        inputSettings = FindObjectOfType<InitializeInputSettings>();
        justEnabled = true;
    }

    private bool LeftCategoryPressed()
    {
        // True if any player pressed the action this frame.
        foreach (Rewired.Player player in ReInput.players.Players)
        {
            if (player.GetButtonDown("CategoryLeft"))
            {
                return true;
            }
        }

        return false;
    }

    private bool RightCategoryPressed()
    {
        foreach (Rewired.Player player in ReInput.players.Players)
        {
            if (player.GetButtonDown("CategoryRight"))
            {
                return true;
            }
        }

        return false;
    }

    public void SettingsTab()
    {
        inputSettings.defaultButton = settingsFirstItem;
        settingsTab.gameObject.SetActive(true);
        controlsTab.gameObject.SetActive(false);

        settingsText.color = Color.white;
        controlsText.color = disabledColor;

        settingsFirstItem.Select();
        settingsFirstItem.OnSelect(null);
    }

    public void ControlsTab()
    {
        inputSettings.defaultButton = controlsFirstItem;
        settingsTab.gameObject.SetActive(false);
        controlsTab.gameObject.SetActive(true);

        settingsText.color = disabledColor;
        controlsText.color = Color.white;
        
        controlsFirstItem.Select();
        controlsFirstItem.OnSelect(null);

    }

    public void OpenMapper()
    {
        // Each call creates a new mapper; nothing here keeps or destroys it.
        Instantiate(mapperPrefab);
    }
}
