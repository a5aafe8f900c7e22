namespace Components;

/// <summary>
/// Provides the folders the application keeps its files in.
/// </summary>
public static class PathProvider
{
    /// <summary>
    /// Gets the user's application data folder, created if it is missing. Off Windows it follows
    /// XDG_CONFIG_HOME.
    /// </summary>
    public static string GetUserApplicationDataDirectory()
        => Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify)).FullName;
}
