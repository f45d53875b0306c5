// Stand-in for the Localizatron plug-in (outside code, replaced): Translate looks a key up in the table Resources/Localization/en_EN (one key=value a line, '#' starts a comment) and answers the key itself when the table lacks it.
using System.Collections.Generic;
using UnityEngine;

public class Localizatron : MonoBehaviour
{
    const string TablePath = "Localization/en_EN";

    [System.NonSerialized] Dictionary<string, string> table;

    public string Translate(string key)
    {
        if (table == null) table = Load();
        string value;
        return key != null && table.TryGetValue(key, out value) ? value : key;
    }

    static Dictionary<string, string> Load()
    {
        var result = new Dictionary<string, string>();
        var asset = Resources.Load<TextAsset>(TablePath);
        if (asset == null)
        {
            Debug.Log("Localizatron: no table at Resources/" + TablePath);
            return result;
        }
        foreach (var line in asset.text.Split('\n'))
        {
            var entry = line.Trim();
            int split = entry.IndexOf('=');
            if (entry.Length == 0 || entry[0] == '#' || split <= 0) continue;
            result[entry.Substring(0, split).Trim()] = entry.Substring(split + 1).Trim();
        }
        return result;
    }
}
