/// <summary>
/// Build settings.
/// </summary>
public static class ConfigManager
{
    /// <summary>
    /// The demo build's trial limit: the game ends after the second Sisyphus chapter. A constant,
    /// so nothing can switch it off at run time.
    /// </summary>
    public const bool isDemoMode = true;
}
