using System.Threading;
using System.Threading.Tasks;
using VALVINOR.Enums;
using VALVINOR.XPath;
using VisualProvider;

namespace Web.Core.VisualProvider
{
    /// <summary>
    /// A browser provider as the pickers and Studio see every provider (<see cref="IVisualProvider"/>).
    /// </summary>
    public abstract partial class WebVisualProviderBase : IVisualProvider
    {
        async Task<VisualElementData> IVisualProvider.SelectElementAsync(ElementSelectorOptions options, CancellationToken cancellationToken) =>
            await SelectElementAsync(options, cancellationToken).ConfigureAwait(false);

        VisualElementData IVisualProvider.GetVisualElementData(IVisualElementXPath visualElement) => new(visualElement.GetXPath());

        /// <summary>
        /// The picked element's absolute XPath as editable settings, with its screenshot when one was
        /// taken; null when the path does not parse.
        /// </summary>
        public XPathSettings ConvertElementDataToXPath(VisualElementData data)
        {
            var xpathSettings = XPathSettings.TryParse(data.XPath, out _);
            if (xpathSettings is not null && data is WebElementData { ScreenShotBase64: not null } web)
            {
                xpathSettings.SetScreenShotBase64(web.ScreenShotBase64);
            }
            return xpathSettings;
        }
    }
}
