/*
 * Resolves a ChromeDriver download URL that matches the installed Chrome version, falling back to
 * the latest stable release string when no local version is found. Majors below 115 go through the
 * old storage endpoint, which maps a version to its latest driver release. Newer majors are looked
 * up in the known-good-versions JSON, fetched lazily once per instance and cached as a task. If
 * that list lacks the exact version, the stable release is looked up instead. Every HTTP request
 * goes through DriverDownloadMirror.Resolve, and callers block on the results. Because the base
 * GetLatestVersion is not overridden, the recorded version is the first dotted number in the URL
 * chosen here.
 */
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using PluginInstaller.GithubModel;
using WebDriverManager.Helpers;

namespace PluginInstaller.InstallableExtension.SeleniumExtensionProvider;

public sealed class SeleniumGoogleChromeExtensionProvider: SeleniumExtensionProviderBase
{
    /// <summary>
    /// The single cached task is shared by every lookup on this instance, so the JSON list is
    /// downloaded at most once.
    /// </summary>
    private readonly Lazy<Task<GithubChromeRoot>> _latestReleasePack;
    private readonly string _knownGoodVersionsWithDownloadsUrl = "https://googlechromelabs.github.io/chrome-for-testing/known-good-versions-with-downloads.json";
    private readonly string _latestReleaseStableUrl = "https://googlechromelabs.github.io/chrome-for-testing/LATEST_RELEASE_STABLE";

    /// <summary>
    /// The cut-over major version: 114.0.5735.90 takes the old-endpoint path, while 120.0.6099.109
    /// takes the JSON path.
    /// </summary>
    private readonly int _oldMajorVersionBefore = 115;

    public SeleniumGoogleChromeExtensionProvider()
    {
        _latestReleasePack = new Lazy<Task<GithubChromeRoot>>(async () =>
        {
            var json = await GetContentFromUrlAsync(_knownGoodVersionsWithDownloadsUrl);
            // A JSON body of literally "null" deserializes to null and is turned into an exception
            // inside the cached task.
            var githubChromeRoot = JsonConvert.DeserializeObject<GithubChromeRoot>(json);
            if (githubChromeRoot == null)
            {
                throw new InvalidOperationException(nameof(githubChromeRoot));
            }

            return githubChromeRoot;
        });
    }

    public override string GetUrl32()
    {
        // This call runs outside the base class's try/catch, so a failure in the browser lookup,
        // such as an unsupported OS, propagates from here.
        var version = GetMatchingBrowserVersion();
        if (string.IsNullOrEmpty(version))
        {
            version = GetLatestReleaseStable();
        }
        // Version.Parse throws FormatException when the string is not a dotted numeric version, so
        // both the local version and the fetched stable string must be in that form.
        var currentVersion = Version.Parse(version);
        if (currentVersion.Major < _oldMajorVersionBefore)
        {
            return GetOldUrl(version);
        }
        return GetUrl(version);
    }

    public override string GetUrl64() => GetUrl32();

    protected override string? GetMatchingBrowserVersion()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            return RegistryHelper.GetInstalledBrowserVersionOsx("Google Chrome", "--version");
        }

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            // The array alternates an executable name with the flag used to query its version.
            return RegistryHelper.GetInstalledBrowserVersionLinux(new[]
            {
                "google-chrome", "--product-version",
                "chromium", "--version",
                "chromium-browser", "--version", //debian
            });
        }

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            return RegistryHelper.GetInstalledBrowserVersionWin("chrome.exe");
        }

        // This throw is reached on any OS other than macOS, Linux or Windows.
        throw new PlatformNotSupportedException("Your operating system is not supported");
    }

    protected override string GetName() => "Chrome";

    protected override string GetBinaryName()
    {
        var suffix = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? ".exe" : string.Empty;
        // The result is "chromedriver.exe" on Windows and "chromedriver" everywhere else.
        return $"chromedriver{suffix}";
    }

    /// <summary>
    /// Waits synchronously on the fetch, so a network or HTTP error surfaces as an
    /// AggregateException.
    /// </summary>
    private string GetLatestReleaseStable() => GetContentFromUrlAsync(_latestReleaseStableUrl).Result;

    private async Task<string> GetContentFromUrlAsync(string url)
    {
        using var client = new HttpClient();
        using var response = await client.GetAsync(DriverDownloadMirror.Resolve(url));
        // A non-success status throws HttpRequestException, so an error page is never returned as
        // content.
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadAsStringAsync();
    }

    private string GetUrl(string version)
    {
        string platformKey;
        if (OperatingSystem.IsWindows())
        {
            platformKey = "win32";
        }
        else if (OperatingSystem.IsMacOS())
        {
            // Only Intel and ARM Macs have a key; any other Mac architecture throws.
            platformKey = System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture switch
            {
                System.Runtime.InteropServices.Architecture.X64 => "mac-x64",
                System.Runtime.InteropServices.Architecture.Arm64 => "mac-arm64",
                _ => throw new PlatformNotSupportedException()
            };
        }
        else if (OperatingSystem.IsLinux())
        {
            platformKey = "linux64";
        }
        else
        {
            throw new PlatformNotSupportedException();
        }

        // The first lookup uses the exact requested version string.
        var url = GetUrlFromLatestReleasePack(version, platformKey);
        if (!string.IsNullOrEmpty(url))
        {
            return url;
        }
        
        // If the exact version is not listed, the current stable release is tried once. That
        // second result is returned as-is, including null when it is also unlisted.
        version = GetLatestReleaseStable();
        return GetUrlFromLatestReleasePack(version, platformKey);
    }

    private string? GetUrlFromLatestReleasePack(string chromeVersion, string platform)
    {
        // Versions must match as exact strings, so "120.0.6099.109" does not match "120.0.6099".
        // Platform keys are compared case-insensitively.
        var matchingVersion = _latestReleasePack.Value.Result.Versions.FirstOrDefault(x => x.ChromeVersion.Equals(chromeVersion));
        return matchingVersion?.Downloads.Chromedriver.FirstOrDefault(x => x.Platform.Equals(platform, StringComparison.OrdinalIgnoreCase))?.Url;
    }

    private string GetOldUrl(string version)
    {
        var versionToDownload = WebDriverManager.Helpers.VersionHelper.GetVersionWithoutRevision(version);
        var url = $"https://chromedriver.storage.googleapis.com/LATEST_RELEASE_{versionToDownload}";
        // The endpoint returns a bare release string that may carry trailing whitespace, which is
        // trimmed before it is placed into the path.
        var latestReleaseVersion = GetContentFromUrlAsync(url).Result.Trim();
        return GenerateChromedriverOldUrl(latestReleaseVersion);
    }
    
    private string GenerateChromedriverOldUrl(string version)
    {
        if (OperatingSystem.IsMacOS())
        {
            // On Apple silicon the file is chromedriver_mac_arm64.zip; on Intel Macs it is
            // chromedriver_mac64.zip.
            string suffix = System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture == System.Runtime.InteropServices.Architecture.Arm64 ? "_arm64" : "64";
            return $"https://chromedriver.storage.googleapis.com/{version}/chromedriver_mac{suffix}.zip";
        }
        if (OperatingSystem.IsLinux())
        {
            return $"https://chromedriver.storage.googleapis.com/{version}/chromedriver_linux64.zip";
        }

        // Every OS other than macOS and Linux falls through to the win32 archive.
        return $"https://chromedriver.storage.googleapis.com/{version}/chromedriver_win32.zip";
    }
}
