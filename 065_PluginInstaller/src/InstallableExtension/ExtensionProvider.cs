using PluginInstaller.InstallableExtension.SeleniumExtensionProvider;

namespace PluginInstaller.InstallableExtension;

/// <summary>
/// Checks, installs and uninstalls one kind of add-on.
/// </summary>
public abstract class ExtensionProvider
{
    /// <summary>
    /// The provider for the type, or null when there is none here (the browser extensions, Java, RDP and
    /// Citrix): ExtensionViewModel then leaves the add-on unchecked and its install disabled.
    /// </summary>
    public static ExtensionProvider? GetProvider(ExtensionTypes type) => type switch
    {
        ExtensionTypes.SeleniumChrome => new SeleniumGoogleChromeExtensionProvider(),
        ExtensionTypes.SeleniumFirefox => new SeleniumMozillaFirefoxExtensionProvider(),
        ExtensionTypes.SeleniumYandex => new SeleniumYandexExtensionProvider(),
        ExtensionTypes.SeleniumEdgeChromium => new SelemiumEdgeChromiumProvider(),
        ExtensionTypes.SeleniumEdge => new SelemiumLegacyEdgeExtensionProvider(),
        ExtensionTypes.SeleniumInternetExplorer => new SeleniumInternetExplorerProvider(),
        ExtensionTypes.SeleniumOpera => new SeleniumOperaExtensionProvider(),
        _ => null,
    };

    public abstract Task<InstallationResult> IsExtensionInstalledAsync();

    public abstract Task<InstallationResult> TryInstallExtensionAsync();

    public abstract Task<InstallationResult> UninstallExtensionAsync();
}
