/*
 * Finds the Yandex driver download URL for the current OS by reading the YandexDriver release list
 * from the GitHub API. The list is fetched once per instance through a lazily started task, and
 * GetUrl32 waits on it. GetUrl64 returns the same link, because asset names carry no bitness. The
 * result is the first asset URL ending in the OS suffix plus ".zip", or an empty string when none
 * matches.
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
    public class SeleniumYandexExtensionProvider : SeleniumExtensionProviderBase
    {
        private string _assemblyUserAgent;

        /// <summary>
        /// Caches one fetch task per instance, so a failure is remembered and every later lookup
        /// sees it.
        /// </summary>
        private readonly Lazy<Task<List<GithubRelease>>> LatestReleasePack;

        public SeleniumYandexExtensionProvider()
        {
            LatestReleasePack = new Lazy<Task<List<GithubRelease>>>(
                async () =>
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    var version = typeof(SeleniumYandexExtensionProvider).Assembly.GetName().Version;
                    _assemblyUserAgent = $@"WebDriverManager.Net/{version}";
                    string responseGithub;
                    using (WebClient client = new WebClient())
                    {
                        client.Headers.Add(HttpRequestHeader.Accept, "application/vnd.github.v3+json");
                        client.Headers.Add(HttpRequestHeader.UserAgent, _assemblyUserAgent);
                        // The GitHub URL is passed through DriverDownloadMirror.Resolve first; the
                        // response is deserialized only after the client has been disposed.
                        responseGithub = await client.DownloadStringTaskAsync(
                            DriverDownloadMirror.Resolve("https://api.github.com/repos/yandex/YandexDriver/releases"));
                    }

                    return JsonConvert.DeserializeObject<List<GithubRelease>>(responseGithub);
                });
        }

        static SeleniumYandexExtensionProvider()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// The suffix is "win.zip", "linux.zip" or "mac.zip", matched against the end of each URL.
        /// </summary>
        public override string GetUrl32()
        {
            string os = GetOSName();
            os += ".zip";
            
            // The first match across all releases is returned, in API order.
            return EnumerateDownloadLinks()
                .FirstOrDefault(e => e.EndsWith(os)) ?? string.Empty;
        }

        /// <summary>
        /// Returns the same link as GetUrl32, since the suffix has no bitness in it.
        /// </summary>
        public override string GetUrl64()
            => GetUrl32();

        protected override string GetName()
        {
            return "Yandex";
        }

        /// <summary>
        /// Only Windows uses the .exe extension.
        /// </summary>
        protected override string GetBinaryName()
        {
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                return "yandexdriver";
            }
            
            return "yandexdriver.exe";
        }

        protected override string GetMatchingBrowserVersion()
        {
            throw new NotImplementedException();
        }
        
        /// <summary>
        /// .Result blocks the caller until the lazy fetch completes, and throws an
        /// AggregateException if it failed.
        /// </summary>
        private IEnumerable<string> EnumerateDownloadLinks()
        {
            return (LatestReleasePack.Value.Result.SelectMany(x => x.Assets))
                .Select(x => x.BrowserDownloadUrl);
        }

        /// <summary>
        /// The names are shorter than Opera's, with no "64", and any other platform throws
        /// PlatformNotSupportedException.
        /// </summary>
        private static string GetOSName()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                return "win";
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                return "linux";
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                return "mac";
            }
            else
            {
                throw new PlatformNotSupportedException();
            }
        }
    }
}
