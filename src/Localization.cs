/*
 * Loads a key=value text resource into a dictionary once at construction; GetLine returns the
 * stored line, or the key itself when it is missing.
 */
using System.Collections.Generic;
using UnityEngine;

public class Localization
{
    private Dictionary<string, string> lines = new Dictionary<string, string>();

    // Reads the "key=value" lines of a TextAsset in Resources.
    public Localization(string resourcePath)
    {
        TextAsset asset = Resources.Load(resourcePath) as TextAsset;
        foreach(string line in asset.text.Split('\n'))
        {
            int i = line.IndexOf('=');
            // Lines without '=' or starting with it are skipped, and a later duplicate key
            // overrides an earlier one. Only the key is trimmed; the value loses just a trailing
            // '\r' from CRLF files, so "title = Hi\r" gives key "title" and value " Hi".
            if(i > 0)
                lines[line.Substring(0, i).Trim()] = line.Substring(i + 1).TrimEnd('\r');
        }
    }

    public string GetLine(string key)
    {
        string line;
        return lines.TryGetValue(key, out line) ? line : key;
    }
}
