using System;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Activities.Web.Core.HostExchangeData;
using ObsaNex.Helpers.Pipes.Services;
using Splat;
using VALVINOR.Extensions;
using Web.Core;

namespace Activities.Web.Core;

/// <summary>
/// The element picker over the web messaging host (045): starts the extension's event catcher for
/// this robot instance, then polls it and writes each caught event to <see cref="Events"/> until stopped.
/// </summary>
internal sealed class CoreBrowserElementSelector : IElementSelector
{
    private readonly IWebHostMessageService _webHostMessageService = Locator.Current.GetRequiredService<IWebHostMessageService>();
    private readonly Channel<CatchEventArgs> _channel = Channel.CreateUnbounded<CatchEventArgs>();
    private readonly CancellationTokenSource _tokenSource = new();
    private bool _calledFromRecorder;

    public ChannelReader<CatchEventArgs> Events => _channel.Reader;

    public void Start(bool calledFromRecorder, BrowserType browserType)
    {
        _calledFromRecorder = calledFromRecorder;
        var id = _webHostMessageService.GetInstanceId();
        var started = _webHostMessageService.SendMessageAndWaitAsync(
            new StartEventCatcherFunction(id, 0, 1000) { CalledFromRecorder = calledFromRecorder }.ToJsonString(), _tokenSource.Token).GetAwaiter().GetResult();
        started["message"].TryGetString(out var status);
        if (status != "complete")
            throw new Exception(status);
        _ = Task.Run(() => PollAsync(id, _tokenSource.Token));
    }

    private async Task PollAsync(string id, CancellationToken ct)
    {
        try
        {
            while (!ct.IsCancellationRequested)
            {
                var reply = await _webHostMessageService.SendMessageAndWaitAsync(
                    new CheckForEventFunction(id, 0, 0) { LCtrlPressed = global::Web.Core.Browsers.Chromium.ChromiumEventCatcher.LCtrlPressed }.ToJsonString(), ct);
                var e = reply["message"];
                string Text(string key) => e[key].TryGetString(out var value) ? value : null;
                if (Text("eventType") is { } eventType)
                {
                    await _channel.Writer.WriteAsync(new CatchEventArgs(Enum.Parse<EventType>(eventType))
                    {
                        URL = Text("url"),
                        ElementId = Text("elementId"),
                        ElementClass = Text("elementClass"),
                        ElementName = Text("elementName"),
                        FullHTML = Text("fullHtml"),
                        XPathToElement = Text("xPathToElement"),
                        AbsoluteXPathToElement = Text("absoluteXPathToElement"),
                        Keys = Text("keys")
                    }, ct);
                }
                else
                {
                    await Task.Delay(100, ct);
                }
            }
        }
        catch (Exception ex) when (!ct.IsCancellationRequested)
        {
            _channel.Writer.TryComplete(ex);
        }
        catch (OperationCanceledException)
        {
        }
    }

    public void Stop()
    {
        _tokenSource.Cancel();
        _channel.Writer.TryComplete();
        _ = _webHostMessageService.SendMessageAndWaitAsync(
            new StopEventCatcherFunction(_webHostMessageService.GetInstanceId(), 0, 0) { CalledFromRecorder = _calledFromRecorder }.ToJsonString());
    }

    public void Dispose() => _tokenSource.Dispose();
}
