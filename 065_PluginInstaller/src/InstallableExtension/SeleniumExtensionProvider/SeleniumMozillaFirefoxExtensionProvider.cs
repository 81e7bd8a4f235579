/*
 * Finds a geckodriver archive among the assets of the geckodriver releases on the GitHub API by
 * matching a filename suffix built from the OS and bitness. The release list is fetched lazily
 * once per instance, with the same headers used for the other GitHub-based providers. On Windows,
 * when a Firefox registry key with a string CurrentVersion exists, that value chooses between the
 * 64-bit and 32-bit assets. Otherwise the base class chooses by process bitness. No browser
 * version is matched, so the recorded version is the first dotted number in the chosen link.
 */
using System.Net;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Newtonsoft.Json;
using PluginInstaller.GithubModel;

namespace PluginInstaller.InstallableExtension.SeleniumExtensionProvider;

public class SeleniumMozillaFirefoxExtensionProvider : SeleniumExtensionProviderBase
{
    private string? _assemblyUserAgent;
    /// <summary>
    /// Holds the single cached fetch of the release list, which both URL methods reuse.
    /// </summary>
    private readonly Lazy<Task<List<GithubRelease>>> LatestReleasePack;

    public SeleniumMozillaFirefoxExtensionProvider()
    {
        LatestReleasePack = new Lazy<Task<List<GithubRelease>>>(async () =>
        {
            // ServicePointManager settings are process-wide, so this also affects every other
            // WebClient in the process.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            var info = typeof(SeleniumMozillaFirefoxExtensionProvider).Assembly.GetName();
            var assemblyVersion = info.Version;
            // The GitHub API rejects requests that lack a User-Agent header.
            this._assemblyUserAgent = $"WebDriverManager.Net/{assemblyVersion}";

            string json;
            using (var wc = new WebClient())
            {
                wc.Headers.Add(HttpRequestHeader.Accept, "application/vnd.github.v3+json");
                wc.Headers.Add(HttpRequestHeader.UserAgent, _assemblyUserAgent);
                json = await wc.DownloadStringTaskAsync(DriverDownloadMirror.Resolve("https://api.github.com/repos/mozilla/geckodriver/releases"));
            }

            return JsonConvert.DeserializeObject<List<GithubRelease>>(json);
        });
    }

    static SeleniumMozillaFirefoxExtensionProvider()
    {
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
    }
    
    public override string GetUrl32()
    {
        // The suffix becomes "win32.zip" on Windows and "linux32.tar.gz" on Linux. On macOS
        // "macos.tar.gz" contains neither "win" nor "linux", so it stays unchanged.
        var os = GetOSName();
        if (os.Contains("win"))
        {
            os += "32.zip";
        }
        else if (os.Contains("linux"))
        {
            os += "32.tar.gz";
        }

        // The first link in API order that ends with the suffix wins; no match returns an empty
        // string, which the base GetDownloadUrl rejects.
        foreach (var downloadLink in EnumerateDownloadLinks())
        {
            if (downloadLink.EndsWith(os))
            {
                return downloadLink;
            }
        }

        return string.Empty;
    }

    public override string GetUrl64()
    {
        // The suffix becomes "win64.zip" or "linux64.tar.gz". macOS keeps "macos.tar.gz", so on
        // Macs both methods return the same link.
        var os = GetOSName();
        if (os.Contains("win"))
        {
            os += "64.zip";
        }
        else if (os.Contains("linux"))
        {
            os += "64.tar.gz";
        }

        foreach (var downloadLink in EnumerateDownloadLinks())
        {
            if (downloadLink.EndsWith(os))
            {
                return downloadLink;
            }
        }

        return string.Empty;
    }

    protected override string GetName() => "Firefox";
    

    protected override string GetBinaryName()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            return "geckodriver.exe";
        }
        return "geckodriver";
    }

    protected override string? GetMatchingBrowserVersion()
    {
        return null;
    }

    protected override string GetDownloadUrl()
    {
        // The registry is consulted only on Windows, and only when one of the known Firefox keys
        // exists.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
            && OpenFirefoxRegistryKey() is { } firefoxKey)
        {
            // The opened subkey is owned here and disposed once its value has been read.
            using (firefoxKey)
            {
                if (firefoxKey.GetValue("CurrentVersion") is string firefoxVersion)
                {
                    // A CurrentVersion string containing "x64" selects the 64-bit asset; any other
                    // string selects the 32-bit asset.
                    return firefoxVersion.Contains("x64") ? GetUrl64() : GetUrl32();
                }
            }
        }

        // This fallback covers non-Windows systems, a missing key and a non-string value.
        return base.GetDownloadUrl();
    }

    private IEnumerable<string> EnumerateDownloadLinks() => LatestReleasePack.Value.Result
        .SelectMany(x => x.Assets)
        .Select(x => x.BrowserDownloadUrl);

    private static string GetOSName()
    {
        if (OperatingSystem.IsWindows())
        {
            return "win";
        }

        if (OperatingSystem.IsLinux())
        {
            return "linux";
        }

        if (OperatingSystem.IsMacOS())
        {
            return "macos.tar.gz";
        }

        throw new PlatformNotSupportedException();
    }

    private RegistryKey? OpenFirefoxRegistryKey()
    {
        // On a 64-bit OS the 64-bit view is opened even from a 32-bit process.
        var view = Environment.Is64BitOperatingSystem
            ? RegistryView.Registry64
            : RegistryView.Registry32;

        using var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
        // Paths are tried in this order, and the first existing key wins.
        string[] keyPaths =
        {
            @"SOFTWARE\Mozilla\Mozilla Firefox",
            @"SOFTWARE\Mozilla\Firefox Developer Edition",
            @"SOFTWARE\Mozilla\Nightly",
            @"SOFTWARE\Mozilla\Mozilla Firefox ESR"
        };
        foreach (var keypath in keyPaths)
        {
            // The subkey is returned open and the caller must dispose it; the base key itself is
            // disposed when this method exits.
            if (baseKey.OpenSubKey(keypath) is { } key)
                return key;
        }

        return null;
    }
}
