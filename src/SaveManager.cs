using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Three save slots in PlayerPrefs. Each slot keeps a progress number (a level index of
/// LevelManager, -1 or missing for an empty slot) and its last-played time.
/// </summary>
public static class SaveManager
{
    public const int SAVE_COUNT = 3;
    private const string TIME_FORMAT = "yyyy/MM/dd HH:mm";

    static string ProgressKey(int index)
    {
        return PrefDef.PREF_S_SAVE_PROGRESS_PREFIX + index;
    }

    static string TimeKey(int index)
    {
        return PrefDef.PREF_S_SAVE_LAST_TIME_PREFIX + index;
    }

    public static int GetCurrrentSaveIndex()
    {
        return PlayerPrefs.GetInt(PrefDef.PREF_I_CURRENT_SAVE_INDEX, 0);
    }

    public static void SetCurrrentSaveIndex(int index)
    {
        PlayerPrefs.SetInt(PrefDef.PREF_I_CURRENT_SAVE_INDEX, index);
    }

    static int GetProgress(int index)
    {
        return PlayerPrefs.GetInt(ProgressKey(index), -1);
    }

    public static bool HaveSave(int index)
    {
        return GetProgress(index) >= 0;
    }

    public static bool HaveAnySaves()
    {
        for (int i = 0; i < SAVE_COUNT; i++)
        {
            if (HaveSave(i))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Stores the progress in the current slot and stamps the time. A save only moves forward: a
    /// lower progress is kept back unless isNew, which starts the slot over as a new game.
    /// </summary>
    public static void SaveProcess(int progress, bool isNew = false)
    {
        int index = GetCurrrentSaveIndex();
        int old = GetProgress(index);
        if (isNew || progress > old)
        {
            PlayerPrefs.SetInt(ProgressKey(index), progress);
        }
        RefreshLastTime();
    }

    /// <summary>
    /// Saves the level's progress number; a name that is not a level saves nothing.
    /// </summary>
    public static void SaveProcessForName(string levelName)
    {
        int progress = LevelManager.GetProgressByLevelName(levelName);
        if (progress < 0)
        {
            Debug.Log("SaveProcessForName: not a level: " + levelName);
            return;
        }
        SaveProcess(progress);
    }

    /// <summary>
    /// Loads the current slot's level, or the first level when the slot is empty.
    /// </summary>
    public static void LoadLevelBySave()
    {
        int progress = GetProgress(GetCurrrentSaveIndex());
        SceneManager.LoadScene(LevelManager.GetLevelNameByProgress(progress < 0 ? 0 : progress));
    }

    public static void DeleteSave(int index)
    {
        PlayerPrefs.SetInt(ProgressKey(index), -1);
        PlayerPrefs.SetString(TimeKey(index), string.Empty);
    }

    /// <summary>
    /// Stamps now as the current slot's last-played time.
    /// </summary>
    public static void RefreshLastTime()
    {
        PlayerPrefs.SetString(TimeKey(GetCurrrentSaveIndex()), DateTime.Now.ToString(TIME_FORMAT, CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The slot's last-played time as "yyyy/MM/dd HH:mm", empty when there is none.
    /// </summary>
    public static string GetLastTimeForSaveIndex(int index)
    {
        return PlayerPrefs.GetString(TimeKey(index), string.Empty);
    }
}
