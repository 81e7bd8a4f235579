/*
 * Installs, detects and removes one browser driver binary in the shared web-driver folder, while
 * subclasses supply URLs, versions, the binary name and a display name. Installing deletes any
 * existing binary and resolves a download URL, filling a "<version>" placeholder from the
 * installed browser or the latest version. It passes that URL through DriverDownloadMirror.Resolve
 * to WebDriverManager, then records a version in a sidecar .txt file beside the binary. Detection
 * checks only that the binary exists and reads the sidecar back as the reported version;
 * uninstalling removes both files.
 */
using System.Text.RegularExpressions;
using ObsaNex.Paths.Helpers;
using PluginInstaller.Resources;
using WebDriverManager;
using WebDriverManager.Services;
using WebDriverManager.Services.Impl;

namespace PluginInstaller.InstallableExtension.SeleniumExtensionProvider;

public abstract partial class SeleniumExtensionProviderBase : ExtensionProvider
{
    /// <summary>
    /// Nothing is awaited here, so the task completes synchronously. The binary's presence alone
    /// counts as installed, and the version is null when the sidecar file is missing.
    /// </summary>
    public override async Task<InstallationResult> IsExtensionInstalledAsync()
    {
        var executablePath = GetExecutablePath();
        if (!Path.Exists(executablePath))
        {
            return new InstallationResult();
        }

        return new InstallationResult(null, null, true, GetDriverVersionFromFile(), null);
    }

    public override Task<InstallationResult> TryInstallExtensionAsync()
    {
        // The whole download runs on a thread-pool thread, because the URL lookups and
        // WebDriverManager's setup are blocking calls.
        return Task.Run(() =>
        {
            var executablePath = GetExecutablePath();
            var downloadUrl = GetDownloadUrl();

            // Removing the old binary first ensures that the file at the target path after setup
            // is the one just downloaded.
            if (File.Exists(executablePath))
            {
                File.Delete(executablePath);
            }

            var binaryService = new BinaryService();
            var variableService = new WebDriverManager.Services.Impl.VariableService();
            var driverManager = new DriverManager(binaryService, variableService);
            driverManager.SetUpDriver(DriverDownloadMirror.Resolve(downloadUrl), executablePath);
            // The version written is whatever GetLatestVersion reports at this moment, independent
            // of which version GetDownloadUrl substituted into the URL.
            WriteDriverVersionToFile();
            return new InstallationResult(string.Format(Messages.MessageBox_SettingsScreen_ChromiumExtension_Done, $"Selenium {GetName()}"), string.Empty, true, null, null);
        });
    }

    public override Task<InstallationResult> UninstallExtensionAsync()
    {
        var executablePath = GetExecutablePath();
        if (File.Exists(executablePath))
        {
            File.Delete(executablePath);
        }

        // The sidecar is removed even when the binary was already gone, so a stale version cannot
        // be reported later.
        DeleteDriverVersionFile(executablePath);
        return Task.FromResult(new InstallationResult());
    }

    public abstract string GetUrl64();

    public abstract string GetUrl32();

    public virtual string GetLatestVersion()
    {
        //We do need to find the latest version by the given url.
        var url = GetUrl32();
        // The URL is scanned for the first run of dot-separated digits. For example,
        // "…/114.0.5735.90/…" yields "114.0.5735.90".
        var version = VersionRegex().Match(url).Value;
        //If we could not determine the latest version, then we return an empty string.
        //The GetUrl logic will then handle getting the correct url to download.
        return string.IsNullOrEmpty(version) ? string.Empty : version;
    }

    protected abstract string GetBinaryName();

    protected abstract string? GetMatchingBrowserVersion();

    protected abstract string GetName();

    /// <summary>
    /// All providers share AppDirectories.PathToWebDriver, so each one needs a distinct binary name
    /// to avoid overwriting another's driver.
    /// </summary>
    public string GetExecutablePath() => Path.Combine(AppDirectories.PathToWebDriver, GetBinaryName());

    protected virtual string GetDownloadUrl()
    {
        // The 64-bit URL is chosen by the bitness of this process, not of the operating system or
        // the browser.
        var url = Environment.Is64BitProcess ? GetUrl64() : GetUrl32();
        // Substitution happens only for URLs containing the literal "<version>" token; fully
        // resolved URLs pass through unchanged.
        if (url != null && url.Contains("<version>"))
        {
            string version;
            try
            {
                // An installed-browser version takes priority. A null result falls back to the
                // latest version, and so does any exception, which the catch below handles.
                version = GetMatchingBrowserVersion() ?? GetLatestVersion();
            }
            catch
            {
                // It can throw if Chrome is not installed, 404 Not found(beta version), etc
                version = GetLatestVersion();
            }
            url = url.Replace("<version>", version);
        }
        
        // An empty result, such as a provider's GetUrl32 returning string.Empty when no asset
        // matched, stops the install here before anything is downloaded.
        if (string.IsNullOrEmpty(url))
        {
            throw new InvalidOperationException("downloadUrl");
        }
        return url;
    }

    /// <summary>
    /// At least one dot is required, so "7" alone does not match but "7.1" does.
    /// </summary>
    [GeneratedRegex(@"\d+(\.\d+)+")]
    protected static partial Regex VersionRegex();

    protected void WriteDriverVersionToFile()
    {
        var version = GetLatestVersion();
        // ChangeExtension replaces ".exe" or appends when there is no extension, so both
        // "chromedriver.exe" and "chromedriver" map to "chromedriver.txt".
        var path = Path.ChangeExtension(GetExecutablePath(), "txt");
        File.WriteAllText(path, version);
    }

    private void DeleteDriverVersionFile(string executablePath)
    {
        var path = Path.ChangeExtension(executablePath, "txt");
        if(File.Exists(path))
        {
            File.Delete(path);
        }
    }

    private string? GetDriverVersionFromFile()
    {
        var path = Path.ChangeExtension(GetExecutablePath(), "txt");
        if(File.Exists(path))
        {
            // The text is returned exactly as written, without trimming.
            return File.ReadAllText(path);
        }

        return null;
    }
}
