using System.Net;
using System.Net.Sockets;
using CitrixVisualProvider;
using EVVIVIO.Recorder.Desktop.Pickers;
using EVVIVIO.Recorder.Picker;
using VALVINOR.Recorder;
using VALVINOR.Remote;
using VALVINOR.Remote.Client;
using VALVINOR.Remote.Commands;
using VALVINOR.Remote.IO;
using VisualProvider.Remote;
using Web.Core.Browsers.Chromium;
using Web.Core.VisualProvider;
using WebActivities.Tests;
using Xunit;
using Serializer = CitrixSerializer.CitrixSerializer;

namespace Recorder.Tests;

public class PickersTests
{
    [Fact]
    public async Task Web_picker_counts_and_highlights_the_elements_of_the_open_Chromium_page()
    {
        using var chromium = new Chromium("""
            <!DOCTYPE html><html><head><title>Orders</title></head><body>
            <table><tr><td class="qty">3</td></tr><tr><td class="qty">5</td></tr><tr><td>total</td></tr></table>
            </body></html>
            """);
        _ = new ChromeBrowser(null, chromium.Url, 30000, CancellationToken.None);
        var picker = new ElementPickerFactory(PickerRegistrations.Create()).Create(RecorderOrPickerMode.WebPicker);

        Assert.Equal(2, await picker.CountMatchingElementsAsync("//td[@class='qty']"));
        var highlight = await picker.HighlightElementsAsync("//td", TimeSpan.FromMilliseconds(100));
        Assert.Equal(3, highlight.ElementCount);
        Assert.Null(highlight.ScreenshotBase64);
        Assert.Equal(0, await picker.CountMatchingElementsAsync("//td[@class='absent']"));
    }

    [Fact]
    public async Task Citrix_picker_names_the_element_picked_in_the_session_by_its_Name_before_its_AutomationId()
    {
        using var session = new LoopbackSession(new CitrixVisualElementData
        {
            XPath = "/Window[@Name='Calc']/Button[@AutomationId='num1'][@Name='One']",
            ScreenShotBase64 = "c2NyZWVu",
        });
        var picker = new CitrixElementPicker<CompositeWebProvider>(new CitrixVisualProvider<CompositeWebProvider>(session.Client));

        var picked = await picker.PickElementAsync(new ElementPickOptions { RootElementOnly = true });

        Assert.Equal("'One'", picked.Name); // 060 keeps attribute values as written, quotes included.
        Assert.Equal("c2NyZWVu", picked.XPathSettings.ScreenShotBase64);
        Assert.Equal(typeof(CompositeWebProvider).FullName, session.ProviderType);
        Assert.Equal(VALVINOR.Enums.ElementSelectorOptions.RootElementOnly, session.Options);
    }

    [Fact]
    public async Task Citrix_picker_highlights_each_match_in_the_session_and_an_error_there_is_thrown_here()
    {
        using var session = new LoopbackSession(null, matches: 2);
        var picker = new CitrixElementPicker<CompositeWebProvider>(new CitrixVisualProvider<CompositeWebProvider>(session.Client));

        var highlight = await picker.HighlightElementsAsync("//Button", TimeSpan.FromMilliseconds(50));

        Assert.Equal(2, highlight.ElementCount);
        Assert.Equal([0, 1], session.Highlighted);
        // A pick that ends without an element gives no path.
        await Assert.ThrowsAsync<InvalidOperationException>(() => picker.PickElementAsync(new ElementPickOptions()));
        await Assert.ThrowsAsync<VALVINOR.Remote.Citrix.RemoteExecutionException>(() => picker.CountMatchingElementsAsync("bad"));
    }

    /// <summary>
    /// The session side over loopback TCP: answers a pick with the given element, a lookup with the
    /// given number of matches (an error for "bad"), and records what it highlights.
    /// </summary>
    private sealed class LoopbackSession : IRemoteStreamFactory, IDisposable
    {
        private readonly TcpListener _listener = new(IPAddress.Loopback, 0);
        private readonly ObjectReader _reader = new(Serializer.SerializerLazy.Value);
        private readonly ObjectWriter _writer = new(Serializer.SerializerLazy.Value);
        private readonly CitrixVisualElementData? _picked;
        private readonly int _matches;

        public LoopbackSession(CitrixVisualElementData? picked, int matches = 0)
        {
            _picked = picked;
            _matches = matches;
            _listener.Start();
            _ = Task.Run(ServeAsync);
            Client = new RemoteClient(this, _reader, _writer);
        }

        public IRemoteClient Client { get; }

        public string? ProviderType { get; private set; }

        public VALVINOR.Enums.ElementSelectorOptions Options { get; private set; }

        public List<int> Highlighted { get; } = [];

        public async Task<Stream> CreateStreamAsync(CancellationToken cancellationToken)
        {
            var client = new TcpClient();
            await client.ConnectAsync((IPEndPoint)_listener.LocalEndpoint, cancellationToken);
            return client.GetStream();
        }

        private async Task ServeAsync()
        {
            while (true)
            {
                using var connection = await _listener.AcceptTcpClientAsync();
                var stream = connection.GetStream();
                RemoteMessage answer = await _reader.ReadObjectAsync(stream) switch
                {
                    SelectElementRequest select => Select(select),
                    FindElementsRequest { XPath: "bad" } => new RemoteErrorResponse { Message = "Invalid XPath." },
                    FindElementsRequest => new FindElementsResponse { Count = _matches },
                    HighlightElementRequest highlight => Highlight(highlight),
                    var request => new RemoteErrorResponse { Message = $"Unknown request {request?.GetType().Name}." },
                };
                await _writer.WriteObjectAsync(stream, answer, answer.GetType());
            }
        }

        private SelectElementResponse Select(SelectElementRequest request)
        {
            (ProviderType, Options) = (request.ProviderType, request.Options);
            return new SelectElementResponse { Data = _picked! };
        }

        private HighlightElementResponse Highlight(HighlightElementRequest request)
        {
            Highlighted.Add(request.Index);
            return new HighlightElementResponse();
        }

        public void Dispose() => _listener.Stop();
    }
}
