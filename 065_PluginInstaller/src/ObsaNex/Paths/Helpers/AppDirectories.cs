namespace ObsaNex.Paths.Helpers;

/// <summary>
/// Stands for the part of ObsaNex.Paths (not in the tree) that PluginInstaller uses: the folder for Selenium drivers,
/// beside the other EVVIVIO folders under local application data.
/// </summary>
public static class AppDirectories
{
    public static string PathToWebDriver =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EVVIVIO", "WebDriver");
}
