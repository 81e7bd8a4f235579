/*
 * Collects launch and attach settings through chained setters into one options object, and
 * BuildAsync turns them into a browser instance. BuildAsync picks the Chrome, Firefox or Yandex
 * class from BrowserType and throws for any other value. If a tab id is set, or is found by tab
 * header or tab address, the instance is bound to that tab and marked ready. Otherwise
 * InitializeBrowserAsync starts a new process and navigates to Url when one is given. A TabId
 * found by a lookup stays in the options, so a second BuildAsync on the same builder binds to that
 * tab again.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Activities.Web.Core.Settings;
using Activities.Web.DataContracts;
using Web.Core;

namespace Activities.Web.Core.CoreBrowsers
{
    /// <summary>
    ///     Билдер core браузеров
    /// </summary>
    public sealed class CoreBrowserBuilder : ICoreBrowserBuilder
    {
        /// <summary>
        ///     Инкогнито режим для браузера
        /// </summary>
        private const string IncognitoArg = "--incognito";
        /// <summary>
        /// Firefox takes this single-dash private-window switch instead of --incognito;
        /// InitializeBrowserAsync picks one of the two by BrowserType.
        /// </summary>
        private const string IncognitoArgFirefox = "-private-window";

        /// <summary>
        ///     Опции для создания браузера
        /// </summary>
        private readonly CoreBrowserBuilderOptions _options
            = new CoreBrowserBuilderOptions();
        /// <summary>
        /// Each read returns a new builder with empty options, so one chain must start from a
        /// single read.
        /// </summary>
        public static CoreBrowserBuilder Instance => new CoreBrowserBuilder();
        /// <summary>
        /// Every setter writes one option and returns the same builder so calls chain; a later call
        /// overwrites an earlier value.
        /// </summary>
        public ICoreBrowserBuilder SetCancellationToken(CancellationToken cancellationToken)
        {
            // The token is passed both to the tab lookup and to the browser launch.
            _options.CancellationToken = cancellationToken;
            return this;
        }
        
        public ICoreBrowserBuilder SetLaunchArguments(string launchArguments)
        {
            _options.LaunchArguments = launchArguments;
            return this;
        }
        public ICoreBrowserBuilder SetTabHeader(string tabHeader)
        {
            _options.TabHeader = tabHeader;
            return this;
        }

        public ICoreBrowserBuilder SetTabUrl(string tabUrl)
        {
            _options.TabUrl = tabUrl;
            return this;
        }

        /// <summary>
        /// Milliseconds; when unset, 15000 is used for the lookup, the launch and the navigation
        /// alike.
        /// </summary>
        public ICoreBrowserBuilder SetTimeout(int timeout)
        {
            _options.Timeout = timeout;
            return this;
        }

        public ICoreBrowserBuilder SetUrl(string url)
        {
            _options.Url = url;
            return this;
        }

        /// <summary>
        /// An explicit tab id skips both the lookup and the launch.
        /// </summary>
        public ICoreBrowserBuilder SetTabId(int tabId)
        {
            _options.TabId = tabId;
            return this;
        }

        /// <summary>
        /// Only affects a launched browser; attaching to an existing tab ignores it.
        /// </summary>
        public ICoreBrowserBuilder UseIncognito()
        {
            _options.IsIncognito = true;
            return this;
        }

        /// <summary>
        /// The Use methods share one field, so the last one called decides the browser.
        /// </summary>
        public ICoreBrowserBuilder UseChrome()
        {
            _options.BrowserType = BrowserType.Chrome;
            return this;
        }

        public ICoreBrowserBuilder UseFirefox()
        {
            _options.BrowserType = BrowserType.Firefox;
            return this;
        }

        public ICoreBrowserBuilder UseYandex()
        {
            _options.BrowserType = BrowserType.Yandex;
            return this;
        }

        public async Task<WebBrowser> BuildAsync()
        {
            // Typed as ChromeCoreBrowser so the Firefox and Yandex subclasses fit the same
            // variable.
            ChromeCoreBrowser webBrowser = null;

            if (_options.BrowserType == BrowserType.Chrome)
            {
                webBrowser = new ChromeCoreBrowser();
            }

            else if (_options.BrowserType == BrowserType.Firefox)
            {
                webBrowser = new FirefoxCoreBrowser();
            }

            else if (_options.BrowserType == BrowserType.Yandex)
            {
                webBrowser = new YandexCoreBrowser();
            }

            // Still null when BrowserType matches none of the three branches.
            if (webBrowser == null)
            {
                throw new NotImplementedException("Selected browser not supported.");
            }

            // A tab header or address without a TabId is looked up first, so the builder attaches
            // to that tab (by partial address match) within the timeout (15 s when unset).
            if (!_options.TabId.HasValue && !string.IsNullOrEmpty(_options.TabHeader))
                _options.TabId = (await ChromeCoreBrowser.AttachByTabHeaderAsync<ChromeCoreBrowser>(_options.TabHeader, TimeSpan.FromMilliseconds(_options.Timeout ?? 15000), _options.CancellationToken)).TabId;
            else if (!_options.TabId.HasValue && !string.IsNullOrEmpty(_options.TabUrl))
                _options.TabId = (await ChromeCoreBrowser.AttachByTabUrlAsync<ChromeCoreBrowser>(_options.TabUrl, false, TimeSpan.FromMilliseconds(_options.Timeout ?? 15000), _options.CancellationToken)).TabId;

            // No id was given or found, so a new browser process is launched.
            if (!_options.TabId.HasValue)
            {
                await InitializeBrowserAsync(webBrowser);
            }
            else
            {
                // No process is started here, so the bound tab is marked ready at once.
                webBrowser.TabId = _options.TabId.Value;
                webBrowser.IsBrowserReady = true;
            }

            return webBrowser;
        }

        /// <summary>
        ///     Запустить и инициализировать браузер
        /// </summary>
        /// <param name="webBrowser">Браузер для запуска/инициализации</param>
        private async Task InitializeBrowserAsync(ChromeCoreBrowser webBrowser)
        {
            // For example, SetTimeout(5000) gives 5000 here, and no call gives 15000.
            var timeout = _options.Timeout ?? 15000;

            // Инкогнито режим
            string arg = null;

            // The two checks exclude each other; without UseIncognito, arg stays null.
            if (_options.BrowserType != BrowserType.Firefox && _options.IsIncognito)
            {
                arg = IncognitoArg;
            }

            if (_options.BrowserType == BrowserType.Firefox && _options.IsIncognito)
            {
                arg = IncognitoArgFirefox;
            }

            // Запускаем и инициализируем браузер
            await webBrowser.InitAsync(_options.LaunchArguments, arg, timeout, _options.CancellationToken)
                .ConfigureAwait(false);
            // Навигация если есть Url
            if (!string.IsNullOrEmpty(_options.Url))
            {
                // Runs after the launch completes and uses the same timeout.
                webBrowser.Navigate(_options.Url, timeout);
            }
        }
    }
}
