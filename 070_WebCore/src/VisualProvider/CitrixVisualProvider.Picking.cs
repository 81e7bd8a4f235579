using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VALVINOR.Enums;
using VALVINOR.Remote;
using VALVINOR.Remote.Citrix;
using VALVINOR.Remote.Client;
using VALVINOR.Remote.Commands;
using VALVINOR.Remote.IO;
using VALVINOR.XPath;
using VisualProvider.Remote;

namespace CitrixVisualProvider
{
    public partial class CitrixVisualProvider<TProvider>
    {
        private readonly IRemoteClient _client;

        /// <summary>
        /// Reaches the session over the Citrix channel, as the Citrix runtimer does.
        /// </summary>
        public CitrixVisualProvider()
            : this(new RemoteClient(
                new RepeatableRemoteStreamFactory(new CitrixRemoteStreamFactory()),
                new ObjectReader(CitrixSerializer.CitrixSerializer.SerializerLazy.Value),
                new ObjectWriter(CitrixSerializer.CitrixSerializer.SerializerLazy.Value)))
        {
        }

        public CitrixVisualProvider(IRemoteClient client)
        {
            _client = client ?? throw new ArgumentNullException(nameof(client));
        }

        /// <summary>
        /// The provider the session side picks with, by type name.
        /// </summary>
        private static string ProviderType => typeof(TProvider).FullName;

        /// <summary>
        /// Lets the user pick in the session; null when the pick there ended without an element.
        /// </summary>
        public async Task<CitrixVisualElementData> SelectElementAsync(ElementSelectorOptions options, CancellationToken cancellationToken = default) =>
            (await SendAsync<SelectElementResponse>(new SelectElementRequest { ProviderType = ProviderType, Options = options }, cancellationToken).ConfigureAwait(false)).Data;

        public async Task<IReadOnlyCollection<RemoteVisualElement>> GetElementsByXPathAsync(string xpath, CancellationToken cancellationToken = default)
        {
            var found = await SendAsync<FindElementsResponse>(new FindElementsRequest { ProviderType = ProviderType, XPath = xpath }, cancellationToken).ConfigureAwait(false);
            return Enumerable.Range(0, found.Count).Select(index => new RemoteVisualElement(xpath, index, HighlightAsync)).ToList();
        }

        /// <summary>
        /// Same rule as the desktop providers: the path as settings with the screenshot, null when it does not parse.
        /// </summary>
        public XPathSettings ConvertElementDataToXPath(CitrixVisualElementData data)
        {
            var xpathSettings = XPathSettings.TryParse(data.XPath, out _);
            if (xpathSettings is not null && data.ScreenShotBase64 is not null)
            {
                xpathSettings.SetScreenShotBase64(data.ScreenShotBase64);
            }
            return xpathSettings;
        }

        private Task HighlightAsync(RemoteVisualElement element, TimeSpan duration) =>
            SendAsync<HighlightElementResponse>(new HighlightElementRequest { ProviderType = ProviderType, XPath = element.XPath, Index = element.Index, Duration = duration }, CancellationToken.None);

        private async Task<T> SendAsync<T>(RemoteMessage request, CancellationToken cancellationToken) where T : RemoteMessage
        {
            var response = await _client.SendAsync(request, cancellationToken).ConfigureAwait(false);
            return response switch
            {
                T answer => answer,
                RemoteErrorResponse error => throw new RemoteExecutionException(error.Message),
                _ => throw new InvalidDataException($"Unexpected remote response '{response?.GetType()}'."),
            };
        }
    }

    /// <summary>
    /// An element picked in the session: its path, the UIA name and automation id the picker names it by,
    /// and its screenshot when taken.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public sealed class CitrixVisualElementData
    {
        [System.Runtime.Serialization.DataMember]
        public string XPath { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Name { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string AutomationId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string ScreenShotBase64 { get; set; }
    }
}
