/*
 * Serializable data-contract record of a Yandex tab id and pipe name; ToObject rebuilds a
 * YandexBrowser for that tab without calling Init.
 */
using System.Runtime.Serialization;

#pragma warning disable CS1591
namespace Web.Core.Browsers.Chromium
{
    [DataContract]
    public sealed class YandexBrowserIdentifier : ChromiumBrowserIdentifier
    {
        public YandexBrowserIdentifier(int tabId, string pipeName) : base(tabId, pipeName)
        {
        }

        public override ChromiumBrowser ToObject()
        {
            return new YandexBrowser(TabId, PipeName);
        }
    }
}
