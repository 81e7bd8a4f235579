using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VALVINOR.Enums;
using VisualProvider;

namespace Web.Core.VisualProvider
{
    /// <summary>
    /// Element picking and lookup in one kind of browser (the Chromium providers of 057 derive from it).
    /// </summary>
    public abstract partial class WebVisualProviderBase
    {
        /// <summary>
        /// While true, the picker lets the user interact with the page without selecting.
        /// </summary>
        public abstract bool IgnoreSelection { get; set; }

        public abstract Task<WebElementData> SelectElementAsync(ElementSelectorOptions options, CancellationToken cancellationToken = default);

        public abstract Task<WebElement> GetElementByXPathAsync(string xpath, CancellationToken cancellationToken = default);

        public abstract Task<IReadOnlyCollection<WebElement>> GetElementsByXPathAsync(string xpath, CancellationToken cancellationToken = default);

        public abstract Task<IReadOnlyList<IVisualElement>> GetVisualTreeRootsAsync(CancellationToken cancellationToken = default);

        public abstract Task<string> GetScreenshotByXPathAsync(string xpath, CancellationToken cancellationToken = default);
    }
}
