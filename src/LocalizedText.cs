using TMPro;
using UnityEngine;

/// <summary>
/// Shows the localised text of a key on its TextMeshProUGUI; the key arrives through
/// SendMessage("UpdateKey", key).
/// </summary>
public class LocalizedText : MonoBehaviour
{
    public string key;

    private void Start()
    {
        if (!string.IsNullOrEmpty(key))
            UpdateKey(key);
    }

    public void UpdateKey(string key)
    {
        this.key = key;
        GetComponent<TextMeshProUGUI>().text = Localization.Instance.Get(key);
    }
}
