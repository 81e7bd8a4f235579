using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Threading;

namespace Web.Core
{
    /// <summary>
    /// A browser (one current tab) that the web activities drive.
    /// </summary>
    [DataContract]
    public abstract class WebBrowser
    {
        public abstract string URL { get; }

        public abstract void Navigate(string url, int timeout_ms);

        public abstract void GoBack(int timeout_ms);

        public abstract void GoForward(int timeout_ms);

        public abstract void RefreshPage(int timeout_ms);

        public abstract void WaitLoad(CancellationToken ct = default, int timeout_ms = 10000);

        /// <summary>
        /// Closes the current tab.
        /// </summary>
        public abstract void Close();

        public abstract void CloseBrowser();

        public abstract string ExecuteJSCode(string jscode);

        public abstract string GetHTML();

        /// <summary>
        /// The HTML of every frame of the page; a browser without frame access gives the page only.
        /// </summary>
        public virtual string[] GetFramesHtml() => new[] { GetHTML() };

        public abstract void CreateTab();

        public abstract WebElement FindElement(string path, ElementSearchBy searchBy, int timeout_ms, Action CheckPauseOrCancelAction, CancellationToken ct = default);

        public abstract List<WebElement> FindElements(string path, ElementSearchBy searchBy, int timeout_ms, Action CheckPauseOrCancelAction, CancellationToken ct = default);

        public abstract void SwitchToTab(string tabTitle);

        public abstract IReadOnlyList<string> GetOpenedTabs();

        /// <summary>
        /// Adds "http://" to an address typed without a scheme ("example.com/a" becomes "http://example.com/a").
        /// </summary>
        protected static string GuardUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return url;
            }
            if (url.IndexOf(":") <= url.IndexOf(".") && !Regex.IsMatch(url, @"^http[s]?:|file:"))
            {
                return "http://" + url;
            }
            return url;
        }
    }
}
