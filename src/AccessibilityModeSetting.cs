using UnityEngine;

/// <summary>
/// The settings screen's accessibility mode entry: each press turns the mode on or off and saves
/// it in PlayerPrefs "accessibilityMode", which the lobby and the match read; its label tells the
/// state.
/// </summary>
public class AccessibilityModeSetting : MonoBehaviour
{
    bool IsOn { get { return PlayerPrefs.GetInt("accessibilityMode", 0) != 0; } }

    void OnEnable()
    {
        ShowState();
    }

    public void Switch()
    {
        PlayerPrefs.SetInt("accessibilityMode", IsOn ? 0 : 1);
        PlayerPrefs.Save();
        ShowState();
    }

    void ShowState()
    {
        SendMessage("UpdateKey", IsOn ? "UI-Settings-AccessibilityMode-On" : "UI-Settings-AccessibilityMode-Off");
    }
}
