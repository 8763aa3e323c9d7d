using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Strings by key for the current language. The tables are Resources/Lang/English.txt,
/// ChineseSimplified.txt and ChineseTraditional.txt: one KEY=value a line (split at the first
/// '='; "\n" in a value is a line break; empty lines and lines starting with '#' are skipped).
/// </summary>
public class LocalizeManger
{
    private static LocalizeManger _instance;

    public static LocalizeManger instance
    {
        get
        {
            if (_instance == null)
                _instance = new LocalizeManger();
            return _instance;
        }
    }

    private Dictionary<string, string> strings = new Dictionary<string, string>();
    private SystemLanguage loadedLanguage;
    private bool loaded;

    /// <summary>
    /// The language's string, or the key itself when the table lacks it.
    /// </summary>
    public static string GetString(string key)
    {
        if (key == null)
            return string.Empty;
        LocalizeManger m = instance;
        m.CheckIfNeedRefreshRes();
        string value;
        if (m.strings.TryGetValue(key, out value))
            return value;
        return key;
    }

    /// <summary>
    /// Simplified or Traditional Chinese, which use the Chinese font.
    /// </summary>
    public static bool IsWideChineseArea()
    {
        SystemLanguage lang = getCurrentLanguage();
        return lang == SystemLanguage.ChineseSimplified || lang == SystemLanguage.ChineseTraditional;
    }

    /// <summary>
    /// The system language as one of the languages the game ships: Chinese counts as Simplified
    /// Chinese, and anything else falls back to English.
    /// </summary>
    public static SystemLanguage getCurrentLanguage()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
                return SystemLanguage.ChineseSimplified;
            case SystemLanguage.ChineseTraditional:
                return SystemLanguage.ChineseTraditional;
            default:
                return SystemLanguage.English;
        }
    }

    /// <summary>
    /// Reloads the table when the language has changed since the last load.
    /// </summary>
    public void CheckIfNeedRefreshRes()
    {
        SystemLanguage lang = getCurrentLanguage();
        if (loaded && lang == loadedLanguage)
            return;
        LoadRes(lang);
    }

    void LoadRes(SystemLanguage lang)
    {
        strings = new Dictionary<string, string>();
        loadedLanguage = lang;
        loaded = true;

        TextAsset txt = Resources.Load("Lang/" + lang.ToString()) as TextAsset;
        if (txt == null)
        {
            Debug.Log("LocalizeManger: no string table for " + lang);
            return;
        }

        string[] lines = txt.text.Split('\n');
        foreach (string raw in lines)
        {
            string line = raw.TrimEnd('\r');
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                continue;
            int eq = line.IndexOf('=');
            if (eq <= 0)
                continue;
            string key = line.Substring(0, eq).Trim();
            string value = line.Substring(eq + 1).Replace("\\n", "\n");
            strings[key] = value;
        }
    }
}
