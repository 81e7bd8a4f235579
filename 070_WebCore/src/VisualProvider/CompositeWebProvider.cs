using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Splat;
using VALVINOR.Enums;
using VisualProvider;

namespace Web.Core.VisualProvider
{
    /// <summary>
    /// The web provider the activities name: it works through every <see cref="WebVisualProviderBase"/>
    /// registered in Splat (one per browser). A pick is the first one any browser reports; a lookup
    /// answers from the first browser that finds something.
    /// </summary>
    public class CompositeWebProvider : WebVisualProviderBase
    {
        private IReadOnlyList<WebVisualProviderBase> Providers =>
            Locator.Current.GetServices<WebVisualProviderBase>().Where(p => p is not CompositeWebProvider).ToList();

        public override bool IgnoreSelection
        {
            get => Providers.Any(p => p.IgnoreSelection);
            set
            {
                foreach (var provider in Providers) provider.IgnoreSelection = value;
            }
        }

        public override async Task<WebElementData> SelectElementAsync(ElementSelectorOptions options, CancellationToken cancellationToken = default)
        {
            using var pick = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            var pending = Providers.Select(p => p.SelectElementAsync(options, pick.Token)).ToList();
            try
            {
                while (pending.Count > 0)
                {
                    var done = await Task.WhenAny(pending).ConfigureAwait(false);
                    pending.Remove(done);
                    if (done.Status == TaskStatus.RanToCompletion && done.Result != null) return done.Result;
                }
                return null;
            }
            finally
            {
                pick.Cancel();
            }
        }

        public override Task<WebElement> GetElementByXPathAsync(string xpath, CancellationToken cancellationToken = default) =>
            FirstAsync(p => p.GetElementByXPathAsync(xpath, cancellationToken), e => e != null);

        public override async Task<IReadOnlyCollection<WebElement>> GetElementsByXPathAsync(string xpath, CancellationToken cancellationToken = default) =>
            await FirstAsync(p => p.GetElementsByXPathAsync(xpath, cancellationToken), e => e?.Count > 0).ConfigureAwait(false) ?? Array.Empty<WebElement>();

        public override async Task<IReadOnlyList<IVisualElement>> GetVisualTreeRootsAsync(CancellationToken cancellationToken = default) =>
            await FirstAsync(p => p.GetVisualTreeRootsAsync(cancellationToken), e => e?.Count > 0).ConfigureAwait(false) ?? Array.Empty<IVisualElement>();

        public override Task<string> GetScreenshotByXPathAsync(string xpath, CancellationToken cancellationToken = default) =>
            FirstAsync(p => p.GetScreenshotByXPathAsync(xpath, cancellationToken), s => !string.IsNullOrEmpty(s));

        /// <summary>
        /// Asks the providers in turn; a browser that is not running fails and the next is asked.
        /// </summary>
        private async Task<T> FirstAsync<T>(Func<WebVisualProviderBase, Task<T>> call, Func<T, bool> found)
        {
            foreach (var provider in Providers)
            {
                try
                {
                    var result = await call(provider).ConfigureAwait(false);
                    if (found(result)) return result;
                }
                catch (Exception)
                {
                }
            }
            return default;
        }
    }
}
