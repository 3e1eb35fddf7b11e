using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts of Resources/strings.txt: one "key=text" a line, "\n" in a text is a line break, lines
/// starting with # are comments. The file is read on the first request.
/// </summary>
public class LanguageManager
{
    private Dictionary<string, string> strings;

    public string getString(string key)
    {
        if (strings == null)
        {
            strings = new Dictionary<string, string>();
            foreach (string row in Resources.Load<TextAsset>("strings").text.Split('\n'))
            {
                string line = row.TrimEnd('\r');
                int i = line.IndexOf('=');
                if (line.StartsWith("#") || i < 0)
                {
                    continue;
                }
                strings[line.Substring(0, i)] = line.Substring(i + 1).Replace("\\n", "\n");
            }
        }
        string text;
        // A missing key shows the key itself.
        return strings.TryGetValue(key, out text) ? text : key;
    }
}
