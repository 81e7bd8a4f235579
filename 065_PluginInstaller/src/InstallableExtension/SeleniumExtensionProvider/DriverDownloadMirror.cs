namespace PluginInstaller.InstallableExtension.SeleniumExtensionProvider;

/// <summary>
/// The setting that points the drivers' fixed download addresses at a local mirror: when the environment variable
/// PLUGININSTALLER_DRIVER_MIRROR holds a base address (e.g. http://127.0.0.1:8080), an address keeps its path and
/// query and takes the mirror's scheme, host and port. Unset, addresses are used as written.
/// </summary>
public static class DriverDownloadMirror
{
    public const string SettingName = "PLUGININSTALLER_DRIVER_MIRROR";

    public static string Resolve(string url)
    {
        var mirror = Environment.GetEnvironmentVariable(SettingName);
        if (string.IsNullOrEmpty(mirror) || !Uri.TryCreate(url, UriKind.Absolute, out var address))
        {
            return url;
        }

        return new Uri(new Uri(mirror), address.PathAndQuery).ToString();
    }
}
