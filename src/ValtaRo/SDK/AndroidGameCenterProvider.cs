namespace ValtaRo.SDK
{
/// <summary>
/// Settings of the game service on Android, which the game sets.
/// </summary>
public static class AndroidGameCenterProvider
{
    /// <summary>
    /// False until the game enables cloud saves.
    /// </summary>
    public static bool IsCloudSaveEnabled { get; set; }
}

}
