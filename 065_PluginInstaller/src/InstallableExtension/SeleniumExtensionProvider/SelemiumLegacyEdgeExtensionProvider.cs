/*
 * Supplies the legacy Edge driver's latest version, download URLs, binary name and matching
 * browser version to the shared Selenium install flow by delegating every member to
 * WebDriverManager's LegacyEdgeConfig.
 */
using WebDriverManager.DriverConfigs;
using WebDriverManager.DriverConfigs.Impl;

namespace PluginInstaller.InstallableExtension.SeleniumExtensionProvider;

public class SelemiumLegacyEdgeExtensionProvider : SeleniumExtensionProviderBase
{
    private readonly IDriverConfig _driverConfig;

    public SelemiumLegacyEdgeExtensionProvider()
    {
        _driverConfig = new LegacyEdgeConfig();
    }

    public override string GetUrl32() => _driverConfig.GetUrl32();

    public override string GetUrl64() => _driverConfig.GetUrl32();

    public override string GetLatestVersion() => _driverConfig.GetLatestVersion();

    protected override string GetBinaryName() => _driverConfig.GetBinaryName();

    protected override string? GetMatchingBrowserVersion() => _driverConfig.GetMatchingBrowserVersion();

    /// <summary>
    /// The display name comes from LegacyEdgeConfig itself, so the install-complete message shows
    /// whatever name that config reports.
    /// </summary>
    protected override string GetName() => _driverConfig.GetName();
}
