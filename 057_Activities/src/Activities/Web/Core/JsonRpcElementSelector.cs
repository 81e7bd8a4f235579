/*
 * Collects browser events from every pipe that ChromiumPipesEnumerable yields for a browser type
 * and merges them into one channel. Start launches one background client per pipe. Each client
 * connects, sends startEventCatcher, then polls checkForEvent every 100 ms and writes parsed
 * events to the shared writer. Stop cancels all clients through one token source and completes the
 * channel, and each client sends stopEventCatcher on its way out.
 */
using Activities.Web.Core.HostExchangeData;
using Activities.Web.Core.Rpc;
using StreamJsonRpc;
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Web.Core;
using Web.Core.Browsers.Chromium;

namespace Activities.Web.Core;

internal sealed class JsonRpcElementSelector : IElementSelector, IDisposable
{
    private Channel<CatchEventArgs>? _channel;
    /// <summary>
    /// One token source shared by all client tasks, so a single Cancel ends every poll loop.
    /// </summary>
    private CancellationTokenSource? _clientCancellationTokenSource;
    private bool _disposed;

    public ChannelReader<CatchEventArgs> Events
    {
        get
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            return _channel?.Reader ?? throw new InvalidOperationException("Selector has not been started.");
        }
    }

    public void Start(bool calledFromRecorder, BrowserType browserType)
    {
        ObjectDisposedException.ThrowIf(_disposed, this);

        // Several client tasks write at once, so the channel must allow multiple writers; it is
        // unbounded, so a slow reader never blocks polling.
        var options = new UnboundedChannelOptions()
        {
            SingleReader = false,
            SingleWriter = false
        };
        _channel = Channel.CreateUnbounded<CatchEventArgs>(options);
        _clientCancellationTokenSource = new CancellationTokenSource();

        try
        {
            var cancellationToken = _clientCancellationTokenSource.Token;

            foreach (var pipeName in new ChromiumPipesEnumerable(browserType))
            {
                // The tasks are started without being awaited, and their outcome reaches the
                // reader only through the channel.
                _ = Task.Run(() => RunClientAsync(_channel.Writer, pipeName, calledFromRecorder, cancellationToken), cancellationToken);
            }
        }
        catch (Exception ex)
        {
            // If enumerating the pipes fails, the reader sees the exception on completion, and
            // clients that already started are cancelled before the exception is rethrown.
            _channel.Writer.TryComplete(ex);
            _clientCancellationTokenSource.Cancel();
            _clientCancellationTokenSource.Dispose();
            _clientCancellationTokenSource = null;
            throw;
        }
    }

    public void Stop()
    {
        ObjectDisposedException.ThrowIf(_disposed, this);

        _clientCancellationTokenSource?.Cancel();
        _channel?.Writer.TryComplete();
    }

    public void Dispose()
    {
        if(_disposed)
        {
            return;
        }

        // Disposing cancels the client tasks and completes the channel through Stop.
        Stop();
        _clientCancellationTokenSource?.Dispose();
        _disposed = true;
    }

    private static async Task RunClientAsync(
        ChannelWriter<CatchEventArgs> writer,
        string pipeName,
        bool calledFromRecorder,
        CancellationToken cancellationToken)
    {
        // Connecting happens before the try, so a connect failure ends only this client and leaves
        // the channel open.
        await using var clientStream = await CreateClientStreamAsync(pipeName, cancellationToken);
        using var host = GetNativeMessagingHost(clientStream);

        try
        {
            // Tells the host to start catching, with a TimeoutMs of 1000.
            await host.ExecuteFunctionAsync(
                new StartEventCatcherFunction(pipeName, timeoutMs: 1000) { CalledFromRecorder = calledFromRecorder }
                    .ToJsonString(),
                cancellationToken);

            while(true)
            {
                var eventJson = await host.ExecuteFunctionAsync(
                    new CheckForEventFunction(pipeName)
                    {
                        LCtrlPressed = ChromiumEventCatcher.LCtrlPressed
                    }.ToJsonString(),
                    cancellationToken);

                using(var document = JsonDocument.Parse(eventJson))
                {
                    var root = document.RootElement;
                    // A reply counts as an event only when "message" is a non-empty object whose
                    // "eventType" string parses as EventType; {"message":{}} or an unknown type is
                    // skipped without error.
                    if(root.ValueKind == JsonValueKind.Object &&
                        root.TryGetProperty("message", out var message) &&
                        message.ValueKind == JsonValueKind.Object &&
                        message.EnumerateObject().Any() &&
                        Enum.TryParse<EventType>(TryGetString(message, "eventType"), out var eventType))
                    {
                        var e = new CatchEventArgs(eventType)
                        {
                            URL = TryGetString(message, "url"),
                            ElementId = TryGetString(message, "elementId"),
                            ElementClass = TryGetString(message, "elementClass"),
                            ElementName = TryGetString(message, "elementName"),
                            FullHTML = TryGetString(message, "fullHtml"),
                            XPathToElement = TryGetString(message, "xPathToElement"),
                            AbsoluteXPathToElement = TryGetString(message, "absoluteXPathToElement"),
                            Keys = TryGetString(message, "keys")
                        };

                        await writer.WriteAsync(e, cancellationToken);
                    }

                    // The 100 ms pause follows every poll, with or without an event, and throws on
                    // cancellation, which ends the loop.
                    await Task.Delay(100, cancellationToken);
                }
            }
        }
        catch(Exception ex) when(!cancellationToken.IsCancellationRequested)
        {
            // A failure not caused by cancellation completes the shared channel with that
            // exception: the reader throws after draining buffered events, and later writes from
            // other clients fail.
            writer.TryComplete(ex);
        }
        finally
        {
            // Sent with CancellationToken.None so the host is told to stop even after
            // cancellation.
            await host.ExecuteFunctionAsync(
                new StopEventCatcherFunction(pipeName)
                {
                    CalledFromRecorder = calledFromRecorder
                }.ToJsonString(),
                CancellationToken.None);
        }
    }

    private static INativeMessagingHost GetNativeMessagingHost(Stream stream)
    {
        // Attach starts listening on the pipe stream; the returned host disposes the JsonRpc.
        var invocationMarshaling = JsonRpc.Attach(stream);
        return new JsonRpcNativeMessagingHost(invocationMarshaling);
    }

    private static async Task<Stream> CreateClientStreamAsync(string pipeName, CancellationToken cancellationToken)
    {
        var clientStream = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut);

        try
        {
            await clientStream.ConnectAsync(cancellationToken);
            return clientStream;
        }
        catch
        {
            // The stream is disposed here only on failure; on success the caller owns it.
            await clientStream.DisposeAsync();
            throw;
        }
    }

    private static string? TryGetString(JsonElement element, string propertyName)
    {
        // A missing property gives null; a present value that is neither a string nor null makes
        // GetString throw InvalidOperationException.
        return element.TryGetProperty(propertyName, out var property)
            ? property.GetString()
            : null;
    }
}
