using System;

/// <summary>
/// The level scenes in play order. A save's progress number is an index into this order; 0 is the
/// first level.
/// </summary>
public static class LevelManager
{
    private static readonly string[] levels = new string[]
    {
        "Chapter1_1",
        "Chapter1_2",
        "Chapter1_3",
        "Chapter1_4",
        "Chapter_sisyphus",
        "Chapter2_1",
        "Chapter2_2",
        "Chapter2_3",
        "Chapter2_4",
        "Chapter2_6",
        "Chapter3_1",
        "Chapter3_2",
        "Chapter3_3",
        "Chapter3_4",
        "Chapter4_1",
        "Chapter4_2",
        "Chapter_end",
    };

    /// <summary>
    /// The level scene's name, e.g. "Chapter2_1" for chapter 2, part 1.
    /// </summary>
    public static string GetLevelName(int chapter, int part)
    {
        return "Chapter" + chapter + "_" + part;
    }

    /// <summary>
    /// The level for a progress number, clamped into the list.
    /// </summary>
    public static string GetLevelNameByProgress(int progress)
    {
        if (progress < 0)
            progress = 0;
        if (progress >= levels.Length)
            progress = levels.Length - 1;
        return levels[progress];
    }

    /// <summary>
    /// The progress number of a level, or -1 when it is not a level.
    /// </summary>
    public static int GetProgressByLevelName(string levelName)
    {
        return Array.IndexOf(levels, levelName);
    }
}
