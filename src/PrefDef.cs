/// <summary>
/// PlayerPrefs keys. The letter after PREF_ gives the stored type: I int, F float, S a prefix or
/// string.
/// </summary>
public static class PrefDef
{
    // options
    public const string PREF_F_EFX_VOLUME = "PREF_F_EFX_VOLUME";
    public const string PREF_F_MUSIC_VOLUME = "PREF_F_MUSIC_VOLUME";
    public const string PREF_F_NAR_VOLUME = "PREF_F_NAR_VOLUME";
    public const string PREF_I_NEED_SUBTITLE = "PREF_I_NEED_SUBTITLE";

    public const string PREF_I_LAUNCN_COUNT = "PREF_I_LAUNCN_COUNT";

    // the player's choices, shown by the ending's pies
    public const string PREF_I_PLAYER_CHOSSED_HYPOCRITICAL_YES = "PREF_I_PLAYER_CHOSSED_HYPOCRITICAL_YES";
    public const string PREF_I_PLAYER_CHOSSED_C_SHARP = "PREF_I_PLAYER_CHOSSED_C_SHARP";
    public const string PREF_I_PLAYER_GOT_PROCRASTINATION_ACHIEV = "PREF_I_PLAYER_GOT_PROCRASTINATION_ACHIEV";
    /// <summary>
    /// Followed by the pie index (0..2): the whole percentage of players sharing that choice.
    /// </summary>
    public const string PREF_S_CHOICE_PER_PREFIX = "PREF_S_CHOICE_PER_";

    // saves
    public const string PREF_I_CURRENT_SAVE_INDEX = "PREF_I_CURRENT_SAVE_INDEX";
    /// <summary>
    /// Followed by the slot index: the saved level's index in LevelManager's order.
    /// </summary>
    public const string PREF_S_SAVE_PROGRESS_PREFIX = "PREF_S_SAVE_PROGRESS_";
    /// <summary>
    /// Followed by the slot index: the last-played time as "yyyy/MM/dd HH:mm".
    /// </summary>
    public const string PREF_S_SAVE_LAST_TIME_PREFIX = "PREF_S_SAVE_LAST_TIME_";
}
