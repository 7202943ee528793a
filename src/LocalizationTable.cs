using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asset holding the texts of one language as key and text pairs (Resources "Localization").
/// </summary>
public class LocalizationTable : ScriptableObject
{
    [Serializable]
    public class Entry
    {
        public string key;
        public string text;
    }

    public List<Entry> entries = new List<Entry>();
}
