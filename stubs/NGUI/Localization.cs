// Stand-in for NGUI's Localization (headless): key=value lines of Resources/Localization.txt, read once.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Duplicate keys keep the last line; a missing file or key returns the key itself.
/// </summary>
public static class Localization
{
    static Dictionary<string, string> s_values;

    public static string Get(string key)
    {
        if (s_values == null)
        {
            s_values = new Dictionary<string, string>();
            var asset = Resources.Load("Localization") as TextAsset;
            foreach (string line in asset == null ? new string[0] : asset.text.Split('\n'))
            {
                int eq = line.IndexOf('=');
                if (eq > 0)
                {
                    s_values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).TrimEnd('\r').Replace("\\n", "\n");
                }
            }
        }
        string value;
        return key != null && s_values.TryGetValue(key, out value) ? value : key;
    }
}
