using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns text keys into the player's text, from the key-to-text table in Resources
/// ("Localization"). A key the table lacks comes back as the key itself.
/// </summary>
public class Localization : Singleton<Localization>
{
    Dictionary<string, string> texts;

    protected override void Awake()
    {
        base.Awake();
        LoadTable();
    }

    public string Get(string key)
    {
        // Asked before Awake (found through Instance), the table is read on first use.
        if (texts == null)
            LoadTable();

        string text;
        if (key != null && texts.TryGetValue(key, out text))
            return text;
        return key;
    }

    void LoadTable()
    {
        texts = new Dictionary<string, string>();
        LocalizationTable table = Resources.Load<LocalizationTable>("Localization");
        if (table == null)
            return;

        foreach (LocalizationTable.Entry entry in table.entries)
        {
            texts[entry.key] = entry.text;
        }
    }
}
