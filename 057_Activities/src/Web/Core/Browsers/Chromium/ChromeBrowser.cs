/*
 * Chrome flavour of the Chromium browser wrapper, reached through a messaging pipe whose default
 * name includes the user name. An instance either launches Chrome through Init on the default
 * pipe, optionally navigating afterwards, or is bound to an existing tab by id and pipe name. The
 * static attach methods find that tab by header, by address, or as the active tab. The nested
 * identifier stores the tab id and pipe name so that ToObject can rebuild an attached instance
 * without launching anything.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VALVINOR.Serialization;

namespace Web.Core.Browsers.Chromium
{
    /// <summary>
    /// <para>Chromium импелементация для обычного браузера Chrome.</para>
    /// </summary>
    public class ChromeBrowser : ChromiumBrowser
    {
        internal const string IncognitoArg = "--incognito";
        internal const string ProfilePathArg = "--profile-directory";
        private const string BrowserNameConst = "Chrome";
        /// <summary>
        /// Includes the user name, so each account gets its own pipe name.
        /// </summary>
        internal static string DefaultPipeName { get; } = "chromeMessagingPipe_" + UserName;

        /// <summary>
        /// Looks up the tab by header and binds a new instance to the returned tab id and pipe; no
        /// browser is launched.
        /// </summary>
        public static async Task<ChromeBrowser> AttachByTabHeaderAsync(string tabHeader, TimeSpan timeout, CancellationToken cancellationToken = default)
        {
            var (tabId, pipeName) = await GetTabIdByHeaderAsync(DefaultPipeName, BrowserNameConst, tabHeader, timeout, cancellationToken).ConfigureAwait(false);
            return new ChromeBrowser(tabId, pipeName);
        }

        /// <summary>
        /// exactMatch is passed through to the lookup, which decides between exact and partial
        /// address matching.
        /// </summary>
        public static async Task<ChromeBrowser> AttachByTabUrlAsync(string tabUrl, bool exactMatch, TimeSpan timeout, CancellationToken cancellationToken = default)
        {
            var (tabId, pipeName) = await GetTabIdByUrlAsync(DefaultPipeName, BrowserNameConst, tabUrl, exactMatch, timeout, cancellationToken).ConfigureAwait(false);
            return new ChromeBrowser(tabId, pipeName);
        }

        /// <summary>
        /// Blocks on .Result with the default request timeout (15 s); failures arrive wrapped in
        /// AggregateException.
        /// </summary>
        [Obsolete("Use AttachByTabHeaderAsync")]
        public static ChromeBrowser AttachByTabHeader(string tabHeader) => AttachByTabHeaderAsync(tabHeader, TimeSpan.FromMilliseconds(ChromiumMessagingClient.DefaultTimeout), default).Result;

        /// <summary>
        /// Blocks like AttachByTabHeader, with the same default timeout and AggregateException
        /// wrapping.
        /// </summary>
        [Obsolete("Use AttachByTabUrlAsync")]
        public static ChromeBrowser AttachByTabUrl(string tabUrl, bool exactMatch) => AttachByTabUrlAsync(tabUrl, exactMatch, TimeSpan.FromMilliseconds(ChromiumMessagingClient.DefaultTimeout), default).Result;

        /// <summary>
        /// Synchronous lookup that binds to whichever tab the lookup reports as active.
        /// </summary>
        public static ChromeBrowser AttachToActiveTab()
        {
            var (tabId, pipeName) = GetActiveTabId(DefaultPipeName, BrowserNameConst);
            return new ChromeBrowser(tabId, pipeName);
        }

        #region public

        public override string BrowserName => BrowserNameConst;

        /// <summary>
        /// Process name differs by platform: chrome.exe on Windows, chromium elsewhere.
        /// </summary>
        public override string ProcessName => OperatingSystem.IsWindows() ? "chrome.exe" : "chromium";

        #endregion

        #region constructor

        /// <summary>
        /// Создать экземпляр
        /// </summary>
        public ChromeBrowser() : this(default(string), default(CancellationToken)) { }

        /// <summary>
        /// Создать экземпляр и запустить браузер с аргументами
        /// </summary>
        public ChromeBrowser(string launchArguments, CancellationToken cancellationToken) =>
            Init(DefaultPipeName, launchArguments, IncognitoArg, cancellationToken);

        /// <summary>
        /// Создать экземпляр, запустить браузер и перейти на заданный url
        /// </summary>
        public ChromeBrowser(string url, int timeout_ms, CancellationToken cancellationToken) : this(default, url, timeout_ms, cancellationToken) { }

        /// <summary>
        /// Создать экземпляр, запустить браузер с аргументами и перейти на заданный url
        /// </summary>
        public ChromeBrowser(string launchArguments, string url, int timeout_ms, CancellationToken cancellationToken) : this(launchArguments, cancellationToken) => Navigate(url, timeout_ms);

        /// <summary>
        /// Only sets the tab id and pipe, so the instance talks to an existing tab without calling
        /// Init.
        /// </summary>
        internal ChromeBrowser(int tabId, string pipeName) =>
            (TabId, CurrentPipeName) = (tabId, pipeName);

        /// <summary>
        /// Binds to a tab on this user's default pipe.
        /// </summary>
        private ChromeBrowser(int tabId) : this(tabId, DefaultPipeName) { }

        #endregion

        /// <summary>
        /// Captures the current tab and pipe so the binding can be serialized and restored later.
        /// </summary>
        public override ISerializableIdentifier<ChromiumBrowser> GetIdentifier() =>
            new ChromeBrowserIdentifier(TabId, CurrentPipeName);
    }

    /// <summary>
    /// Идентификатор для <see cref="ChromeBrowser"/>
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public sealed class ChromeBrowserIdentifier : ChromiumBrowserIdentifier
    {
        public ChromeBrowserIdentifier(int tabId, string pipeName) : base(tabId, pipeName) { }
        /// <summary>
        /// Rebuilds through the tab-and-pipe constructor, reattaching instead of launching a new
        /// browser.
        /// </summary>
        public override ChromiumBrowser ToObject() => new ChromeBrowser(TabId, PipeName);
    }
}
