/*
 * Finds an IEDriverServer archive among the assets of the Selenium releases on the GitHub API. The
 * release list is fetched lazily once per instance, with the GitHub v3 JSON Accept header and a
 * user agent built from this assembly's version. The first asset link containing "Win32" and
 * ".zip" serves as both the 32-bit and 64-bit URL. No browser version is matched, so the base
 * class records the first dotted number in that link as the version. Any OS other than Windows
 * throws.
 */
using System.Net;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using PluginInstaller.GithubModel;

namespace PluginInstaller.InstallableExtension.SeleniumExtensionProvider;

public class SeleniumInternetExplorerProvider : SeleniumExtensionProviderBase
{
    private string? _assemblyUserAgent;
    /// <summary>
    /// Holds the single cached fetch of the release list, which every URL lookup on this instance
    /// reuses.
    /// </summary>
    private readonly Lazy<Task<List<GithubRelease>>> LatestReleasePack;

    public SeleniumInternetExplorerProvider()
    {
        LatestReleasePack = new Lazy<Task<List<GithubRelease>>>(async () =>
        {
            // ServicePointManager settings are process-wide, so this also affects every other
            // WebClient in the process.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            var info = typeof(SeleniumInternetExplorerProvider).Assembly.GetName();
            var assemblyVersion = info.Version;
            // The GitHub API rejects requests that lack a User-Agent header.
            this._assemblyUserAgent = $"WebDriverManager.Net/{assemblyVersion}";

            string json;
            using (var wc = new WebClient())
            {
                wc.Headers.Add(HttpRequestHeader.Accept, "application/vnd.github.v3+json");
                wc.Headers.Add(HttpRequestHeader.UserAgent, _assemblyUserAgent);
                json = await wc.DownloadStringTaskAsync(DriverDownloadMirror.Resolve("https://api.github.com/repos/SeleniumHQ/selenium/releases"));
            }

            return JsonConvert.DeserializeObject<List<GithubRelease>>(json);
        });
    }

    static SeleniumInternetExplorerProvider()
    {
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
    }
    
    public override string GetUrl32()
    {

        // Links are scanned in the order the API returns releases and assets, and the first match
        // wins.
        foreach (var downloadLink in EnumerateDownloadLinks())
        {
            if (downloadLink.Contains(GetOSName()) && downloadLink.Contains(".zip"))
            {
                return downloadLink;
            }
        }

        // An empty string makes the base GetDownloadUrl throw, so nothing is downloaded.
        return string.Empty;
    }

    public override string GetUrl64() => GetUrl32();

    protected override string GetName() => "InternetExplorer";

    protected override string GetBinaryName()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            return "IEDriverServer.exe";
        }

        return "IEDriverServer";
    }

    protected override string? GetMatchingBrowserVersion()
    {
        // Returning null makes the base class fall back to GetLatestVersion.
        return null;
    }
    
    /// <summary>
    /// Flattens every asset of every release into its download URL, blocking on the cached fetch.
    /// </summary>
    private IEnumerable<string> EnumerateDownloadLinks() => LatestReleasePack.Value.Result
        .SelectMany(x => x.Assets)
        .Select(x => x.BrowserDownloadUrl);
    
    private static string GetOSName()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            return "Win32";
        }

        // Only Windows has an asset name, so every other OS throws here during URL lookup.
        throw new PlatformNotSupportedException();
    }
}
