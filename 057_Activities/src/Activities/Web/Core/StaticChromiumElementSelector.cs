/*
 * Turns the static ChromiumEventCatcher.OnEventCatch event into a channel of events for one
 * selection session. The constructor starts the catcher for the browser type and subscribes. Stop
 * unsubscribes, stops the catcher, completes the channel and cancels the token that pending writes
 * use.
 */
using System;
using System.Threading;
using System.Threading.Channels;
using Web.Core;
using Web.Core.Browsers.Chromium;

namespace Activities.Web.Core;

internal sealed class StaticChromiumElementSelector : IWebElementSelector, IDisposable
{
    private readonly Channel<CatchEventArgs> _channel;
    private readonly BrowserType _browserType;
    private readonly CancellationTokenSource _tokenSource;
    private readonly EventHandler<CatchEventArgs> _eventCatchHandler;
    private bool _disposed;

    internal StaticChromiumElementSelector(bool calledFromRecorder, BrowserType browserType)
    {
        _browserType = browserType;
        _tokenSource = new CancellationTokenSource();
        _channel = Channel.CreateUnbounded<CatchEventArgs>();
        _eventCatchHandler = EventCatchHandler;

        ChromiumEventCatcher.Start(calledFromRecorder, browserType, _tokenSource.Token);
        // The same delegate instance is kept in a field and removed again in Stop.
        ChromiumEventCatcher.OnEventCatch += _eventCatchHandler;
    }

    public ChannelReader<CatchEventArgs> Events => _channel.Reader;

    public void Stop()
    {
        ObjectDisposedException.ThrowIf(_disposed, this);

        ChromiumEventCatcher.OnEventCatch -= _eventCatchHandler;
        ChromiumEventCatcher.Stop(_browserType);
        _channel.Writer.TryComplete();
        _tokenSource.Cancel();
    }

    public void Dispose()
    {
        if(_disposed)
        {
            return;
        }

        // Dispose unsubscribes and stops the catcher when Stop has not already run.
        if(!_tokenSource.IsCancellationRequested)
        {
            Stop();
        }

        _tokenSource.Dispose();

        _disposed = true;
    }

    private async void EventCatchHandler(object? sender, CatchEventArgs e)
    {
        // Each caught event is written from an async void handler; on this unbounded channel the
        // write does not wait for a reader.
        await _channel.Writer.WriteAsync(e, _tokenSource.Token);
    }
}
