/*
 * Finds the Opera driver download URL for the current OS by reading the operachromiumdriver
 * release list from the GitHub API. The list is fetched once per instance through a lazily started
 * task, and both GetUrl32 and GetUrl64 wait on it. The result is the first asset URL whose ending
 * matches the OS and bitness, or an empty string when none matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PluginInstaller.GithubModel;

namespace PluginInstaller.InstallableExtension.SeleniumExtensionProvider
{
    public class SeleniumOperaExtensionProvider : SeleniumExtensionProviderBase
    {
        /// <summary>
        /// Written inside the lazy fetch, so it stays null until the first URL lookup.
        /// </summary>
        private string _assemblyUserAgent;

        /// <summary>
        /// Lazy holds one Task, so the request is sent at most once per instance; a failed task is
        /// kept too, and later lookups see the same failure.
        /// </summary>
        private readonly Lazy<Task<List<GithubRelease>>> LatestReleasePack;

        public SeleniumOperaExtensionProvider()
        {
            LatestReleasePack = new Lazy<Task<List<GithubRelease>>>(
                async () =>
                {
                    // Set again here as well as in the static constructor, right before the
                    // request is made.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    var version = typeof(SeleniumOperaExtensionProvider).Assembly.GetName().Version;
                    _assemblyUserAgent = $@"WebDriverManager.Net/{version}";
                    using (WebClient client = new WebClient())
                    {
                        client.Headers.Add(HttpRequestHeader.Accept, "application/vnd.github.v3+json");
                        client.Headers.Add(HttpRequestHeader.UserAgent, _assemblyUserAgent);
                        // The GitHub URL goes through DriverDownloadMirror.Resolve, and the string
                        // returned there is what gets downloaded.
                        string responseGithub = await client.DownloadStringTaskAsync(
                            DriverDownloadMirror.Resolve("https://api.github.com/repos/operasoftware/operachromiumdriver/releases"));

                        return JsonConvert.DeserializeObject<List<GithubRelease>>(responseGithub);
                    }
                });
        }

        static SeleniumOperaExtensionProvider()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// The suffix becomes "win32.zip" on Windows, "linux64.zip" on Linux and "mac64.zip" on
        /// macOS, so outside Windows the 32-bit and 64-bit lookups return the same link.
        /// </summary>
        public override string GetUrl32()
        {
            string os = GetOSName();
            if (os.Contains("win"))
            {
                os += "32.zip";
            }
            else
            {
                os += ".zip";
            }
            
            // Releases are scanned in the order the API returned them, and the first matching
            // asset wins.
            return EnumerateDownloadLinks()
                .FirstOrDefault(e => e.EndsWith(os)) ?? string.Empty;
        }

        /// <summary>
        /// Same as GetUrl32, except that on Windows the suffix is "win64.zip".
        /// </summary>
        public override string GetUrl64()
        {
            string os = GetOSName();
            if (os.Contains("win"))
            {
                os += "64.zip";
            }
            else
            {
                os += ".zip";
            }
            
            return EnumerateDownloadLinks()
                .FirstOrDefault(e => e.EndsWith(os)) ?? string.Empty;
        }

        protected override string GetName()
        {
            return "Opera";
        }

        protected override string GetBinaryName()
        {
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                return "operadriver";
            }
            
            return "operadriver.exe";
        }

        protected override string GetMatchingBrowserVersion()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Flattens the assets of every release into one sequence; .Result blocks until the fetch
        /// ends and throws an AggregateException if it failed.
        /// </summary>
        private IEnumerable<string> EnumerateDownloadLinks()
            => (LatestReleasePack.Value.Result.SelectMany(x => x.Assets)).Select(x => x.BrowserDownloadUrl);

        /// <summary>
        /// Gives the OS part of the asset name, and throws PlatformNotSupportedException on any
        /// other platform.
        /// </summary>
        private static string GetOSName()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                return "win";
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                return "linux64";
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                return "mac64";
            }
            else
            {
                throw new PlatformNotSupportedException();
            }
        }
    }
}
