/*
 * Supplies the Edge (Chromium) driver's latest version, download URLs, binary name and matching
 * browser version to the shared Selenium install flow by delegating each call to
 * WebDriverManager's EdgeConfig.
 */
using WebDriverManager.DriverConfigs;
using WebDriverManager.DriverConfigs.Impl;

namespace PluginInstaller.InstallableExtension.SeleniumExtensionProvider;

public class SelemiumEdgeChromiumProvider : SeleniumExtensionProviderBase
{
    private readonly IDriverConfig _driverConfig;

    public SelemiumEdgeChromiumProvider()
    {
        _driverConfig = new EdgeConfig();
    }

    public override string GetLatestVersion() => _driverConfig.GetLatestVersion();

    public override string GetUrl32() => _driverConfig.GetUrl32();

    public override string GetUrl64() => _driverConfig.GetUrl32();

    protected override string GetBinaryName() => _driverConfig.GetBinaryName();

    protected override string? GetMatchingBrowserVersion() => _driverConfig.GetMatchingBrowserVersion();

    /// <summary>
    /// The display name is a fixed literal rather than the config's own name, and it appears in the
    /// install-complete message built by the base class.
    /// </summary>
    protected override string GetName() => "EdgeChromium";
}
