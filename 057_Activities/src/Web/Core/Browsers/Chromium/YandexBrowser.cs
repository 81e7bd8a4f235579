/*
 * Drives the Yandex browser through a Chromium messaging pipe. An instance either launches the
 * browser through Init and may then navigate, or attaches to an existing tab found by header, by
 * URL or as the active tab. An attached instance only stores a tab id and a pipe name.
 * ExecuteJSCode waits for the pipe, sends wrapped script to the tab's top frame and unpacks the
 * JSON reply. GetIdentifier lets the tab be serialized and attached again later.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Activities.Web.Core.HostExchangeData;
using Newtonsoft.Json.Linq;
using NLog;
using Activities.Web.Core.CoreBrowsers;

#pragma warning disable CS1591
namespace Web.Core.Browsers.Chromium
{
    public class YandexBrowser : ChromiumBrowser
    {
        /// <summary>
        /// Built from UserName, so the pipe name differs per user.
        /// </summary>
        internal static string DefaultPipeName { get; } = $"yandexMessagingPipe_{UserName}";

        internal const string IncognitoArg = "--incognito https://yandex.com/";

        private const string BrowserNameConst = "Yandex";

        /// <summary>
        /// Looks up the tab through the base helper with this browser's default pipe and name, then
        /// wraps the found id and pipe without calling Init.
        /// </summary>
        public static async Task<YandexBrowser> AttachByTabHeaderAsync(string tabHeader, TimeSpan timeout, CancellationToken cancellationToken = default)
        {
            var (id, pipeName) = await GetTabIdByHeaderAsync(DefaultPipeName, BrowserNameConst, tabHeader, timeout, cancellationToken).ConfigureAwait(false);

            return new YandexBrowser(id, pipeName);
        }

        public static async Task<YandexBrowser> AttachByTabUrlAsync(string tabUrl, bool exactMatch, TimeSpan timeout, CancellationToken cancellationToken = default)
        {
            var (id, pipeName) = await GetTabIdByUrlAsync(DefaultPipeName, BrowserNameConst, tabUrl, exactMatch, timeout, cancellationToken).ConfigureAwait(false);

            return new YandexBrowser(id, pipeName);
        }

        public static YandexBrowser AttachToActiveTab()
        {
            var (tabId, pipeName) = GetActiveTabId(DefaultPipeName, BrowserNameConst);

            return new YandexBrowser(tabId, pipeName);
        }

        public override string BrowserName => BrowserNameConst;

        /// <summary>
        /// The executable name depends on the operating system.
        /// </summary>
        public override string ProcessName => OperatingSystem.IsWindows() ? "browser.exe" : "yandex-browser-stable";

        public YandexBrowser() : this(null, default) { }

        public YandexBrowser(string launchArguments, CancellationToken cancellationToken)
        {
            Init(DefaultPipeName, launchArguments, cancellationToken);
        }

        public YandexBrowser(string url, int timeout_ms, CancellationToken cancellationToken)
            : this(null, url, timeout_ms, cancellationToken)
        {

        }

        /// <summary>
        /// The chained constructor runs Init first, so the pipe is set up before Navigate is
        /// called.
        /// </summary>
        public YandexBrowser(string launchArguments, string url, int timeout_ms, CancellationToken cancellationToken)
            : this(launchArguments, cancellationToken)
        {
            Navigate(url, timeout_ms);
        }

        public override string ExecuteJSCode(string jscode)
        {
            // Doubles backslashes and drops zero-width spaces, so a\b becomes a\\b.
            jscode = jscode.Replace("\\", @"\\").Replace("\u200B", string.Empty);
            // Wrapping the script in a function lets it use return statements.
            jscode = $"function func(){{ {jscode}}}; func();";


            // Waits at most 15000 ms for the pipe to connect.
            using (var cancellationTokenSource = new CancellationTokenSource(15000))
            {
                ChromiumMessagingClient.WaitForConnection(CurrentPipeName, cancellationTokenSource.Token);
            }

            var response = ChromiumMessagingClient.SendWithResponse(new ExecuteJsCodeFunction(CurrentPipeName, TabId, ChromiumMessagingClient.DefaultTimeout) { FrameId = 0, JsCode = jscode })["message"];
            
            // A reply that carries frameId nests the result under response; otherwise message
            // itself is the result.
            var data = (response.HasValues && ((JObject)response).ContainsKey("frameId")) ? response["response"] : response;

            if (!data.HasValues)
            {
                // A bare complete value means the script finished without output text; any other
                // scalar is raised as an error.
                if (data.Value<string>() == "complete")
                    return string.Empty;
                throw new Exception(data.ToString());
            }

            if (data["haveError"].Value<bool>())
                throw new Exception(data["text"].ToString());

            // Null when the reply has no text field.
            return data["text"]?.ToString();
        }

        internal YandexBrowser(int tabId, string pipeName)
        {
            TabId = tabId;
            CurrentPipeName = pipeName;
        }

        private YandexBrowser(int tabId) : this(tabId, DefaultPipeName) { }

        public override VALVINOR.Serialization.ISerializableIdentifier<ChromiumBrowser> GetIdentifier()
        {
            return new YandexBrowserIdentifier(TabId, CurrentPipeName);
        }
    }
}
