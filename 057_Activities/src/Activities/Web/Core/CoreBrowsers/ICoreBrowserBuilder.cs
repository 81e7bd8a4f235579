/*
 * Fluent builder contract for a WebBrowser: every Use and Set call returns the builder, so the
 * choices of browser, incognito mode, launch arguments, URL, timeout, target tab and cancellation
 * can be chained.
 */
using System.Threading;
using System.Threading.Tasks;
using Web.Core;

#pragma warning disable CS1591
namespace Activities.Web.Core.CoreBrowsers
{
    public interface ICoreBrowserBuilder
    {
        ICoreBrowserBuilder UseIncognito();

        ICoreBrowserBuilder UseChrome();

        ICoreBrowserBuilder UseFirefox();

        ICoreBrowserBuilder UseYandex();

        ICoreBrowserBuilder SetLaunchArguments(string launchArguments);

        ICoreBrowserBuilder SetUrl(string url);
        
        ICoreBrowserBuilder SetTimeout(int timeout);

        ICoreBrowserBuilder SetTabHeader(string tabHeader);

        ICoreBrowserBuilder SetTabUrl(string tabUrl);

        ICoreBrowserBuilder SetTabId(int tabId);

        ICoreBrowserBuilder SetCancellationToken(CancellationToken cancellationToken);

        /// <summary>
        /// Final step of the chain, which produces the browser asynchronously.
        /// </summary>
        Task<WebBrowser> BuildAsync();
    }
}
