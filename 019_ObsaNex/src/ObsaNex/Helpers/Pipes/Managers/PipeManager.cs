/*
 * Connects two processes over a pair of local named pipes and passes each incoming message to a
 * chain of handlers. This side reads as a client on one pipe and writes as the server of the
 * other. A background listener reads messages, restarts an idle timer on each one and runs the
 * handler chain on the thread pool. Data messages raise MessageReceived and are acknowledged,
 * executable messages are run and answered with a completion, and pings get pongs. When the
 * listener or the pinger stops, Disconnect closes the pipes and raises Disconnected, whose
 * built-in subscriber starts reconnecting under ReconnectPolicy. In echo server mode, ConnectAsync
 * instead accepts clients one after another on one pipe name and echoes back each client's first
 * read.
 */
using Microsoft.Extensions.Logging;
using ObsaNex.Helpers.Pipes.Managers.Events;
using ObsaNex.Helpers.Pipes.Managers.Monitors;
using ObsaNex.Helpers.Pipes.Exceptions;
using ObsaNex.Helpers.Pipes.Handlers;
using ObsaNex.Helpers.Pipes.Messages;
using ObsaNex.Helpers.Pipes.Messages.DataContract;
using ObsaNex.Helpers.Pipes.Options;
using ObsaNex.Helpers.Pipes.Utils;
using ObsaNex.Helpers.StreamManagers;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ObsaNex.Helpers.Pipes.Managers
{
    public sealed class PipeManager : IPipeManager, IDisposable
{
        /// <summary>
        /// "." names the local machine as the host of the pipe that NamedPipeClientStream connects
        /// to.
        /// </summary>
        private const string LocalComputer = ".";
        private readonly ILogger<PipeManager> _logger;
        private readonly ITypedStreamManager _streamManager;
        /// <summary>
        /// Each semaphore admits one holder at a time: one read and one write at a time through the
        /// shared stream manager, and one reconnect at a time.
        /// </summary>
        private SemaphoreSlim _readSemaphore;
        private SemaphoreSlim _writeSemaphore;
        private SemaphoreSlim _reconnectSemaphore;
        /// <summary>
        /// Set while a reconnect runs; Disconnect checks it and does nothing during that time.
        /// </summary>
        private bool _reconnecting;

        public PipeManager(PipeManagerOptions options, ILogger<PipeManager> logger, ITypedStreamManager streamManager)
        {
            _isEchoServer = options.IsEchoServer;
            _isEchoClient = options.IsEchoClient;
            _echoServerPipeName = options.EchoServerPipeName;
            _callbackHandler = options.EchoServerCallback;
            PingEnabled = options.PingEnabled;
            ReconnectPolicy = options.ReconnectPolicy;
            // Any Timeout other than InfiniteTimeSpan turns on three things: the idle check,
            // tracking of sends in Send, and the check that each acknowledgment matches a tracked
            // send.
            IsTimeoutEnabled = options.Timeout != System.Threading.Timeout.InfiniteTimeSpan;
            Mode = options.ManagerMode;
            // The empty subscriber keeps MessageReceived non-null, so the direct Invoke calls
            // never fail when nobody has subscribed.
            MessageReceived += (_, _) => { };
            // Assignment makes this the first Disconnected subscriber. Its returned task is not
            // awaited, so OnDisconnected returns while the reconnect goes on.
            Disconnected = (sender, e) => TryReconnectAsync();
            ReadingPipeName = options.ReadingPipeName;
            WritingPipeName = options.WritingPipeName;
            PingRate = options.PingRate;
            Timeout = options.Timeout;
            Timer = new Stopwatch();
            SentMessages = new ConcurrentDictionary<Guid, SentMessageMonitor>();
            ExecutingMessages = new ConcurrentDictionary<Guid, ExecutedMessageMonitor>();
            // In both echo modes, the streams come from DefaultPipeStream and the configured pipe
            // names are not opened here.
            if (_isEchoServer || _isEchoClient)
            {
                _isEchoServerRunning = true;
                _reconnecting = false;
                ReadingStream = ObsaNex.Helpers.Pipes.Managers.Data.DefaultPipeStream.ClientStream();
                WritingStream = ObsaNex.Helpers.Pipes.Managers.Data.DefaultPipeStream.ServerStream();
            }
            else
            {
                _isEchoServerRunning = false;
                // This side is a client of ReadingPipeName and the server of WritingPipeName. The
                // peer therefore has to be configured with the two names swapped.
                ReadingStream = new NamedPipeClientStream(
                    LocalComputer,
                    ReadingPipeName,
                    PipeDirection.In,
                    PipeOptions.Asynchronous);
                WritingStream = NativeNamedPipe.CreateNamedPipeServerStream(
                    WritingPipeName,
                    PipeDirection.InOut,
                    -1,
                    PipeOptions.Asynchronous);
            }
            _logger = logger;
            _streamManager = streamManager;
            _readSemaphore = new SemaphoreSlim(1, 1);
            _writeSemaphore = new SemaphoreSlim(1, 1);
            _reconnectSemaphore = new SemaphoreSlim(1, 1);
            Handlers = new List<IMessageHandler>();
            // The First side receives pongs, and only it starts the ping loop in
            // ConnectDefaultAsync. The other side answers each ping with a PongMessage.
            if (PingEnabled)
            {
                if (Mode == PipeManagerMode.First)
                {
                    Handlers.Add(new PongMessageHandler());
                }
                else
                {
                    Handlers.Add(new PingMessageHandler(async _ =>
                    {
                        await WriteToPipeAsync(PongMessage.Default);
                    }));
                }
            }
            // ConsumeMessage stops at the first matching handler whose Handle returns true, so the
            // order of this list sets precedence.
            Handlers.Add(new CustomMessageHandler<DataMessage>(HandleDataMessage, false));
            Handlers.Add(new CustomMessageHandler<DataReceivedMessage>(HandleDataReceivedMessage, true));
            Handlers.Add(new CustomMessageHandler<IExecutedMessage>(Execute, false));
            Handlers.Add(new CompletedMessageHandler(TryGetMonitor));
            Handlers.Add(new CustomMessageHandler<IHandshakeMessage>(HandleHandshakeMessage, true));
        }

        /// <summary>
        /// Handlers added later by callers are appended, so they come after the built-in ones.
        /// </summary>
        public List<IMessageHandler> Handlers { get; }

        public event EventHandler<PipeDataEventArgs> MessageReceived;
        public event EventHandler Disconnected;
        /// <summary>
        /// Keyed by message id; holds sends still waiting for acknowledgment. Send adds entries
        /// here only when timeouts are enabled.
        /// </summary>
        public ConcurrentDictionary<Guid, SentMessageMonitor> SentMessages { get; }

        /// <summary>
        /// Keyed by message id; holds SendAndWaitAsync calls still waiting for their completion.
        /// </summary>
        public ConcurrentDictionary<Guid, ExecutedMessageMonitor> ExecutingMessages { get; }

        /// <summary>
        /// Both directions must be connected; the listener and ping loops end as soon as either one
        /// drops.
        /// </summary>
        public bool IsOnline => ReadingStream.IsConnected && WritingStream.IsConnected;

        public string ReadingPipeName { get; private set; }

        public string WritingPipeName { get; private set; }

        public TimeSpan Timeout { get; }

        private Stopwatch Timer { get; }

        public PipeManagerMode Mode { get; set; }

        public bool IsTimeoutEnabled { get; private set; }

        private NamedPipeClientStream ReadingStream { get; set; }

        private NamedPipeServerStream WritingStream { get; set; }

        public PipeReconnectOptions ReconnectPolicy { get; }

        public async Task ConnectAsync(CancellationToken cancellationToken = default)
        {
            // In echo server mode, this await lasts as long as the accept loop runs. Echo clients
            // and normal managers take the pipe-pair path instead, echo clients with their
            // DefaultPipeStream streams.
            if (_isEchoServer)
            {
                await ConnectEchoServerAsync(cancellationToken);
            }
            else
            {
                await ConnectDefaultAsync(cancellationToken);
            }
        }

        private async Task ConnectDefaultAsync(CancellationToken cancellationToken)
        {
            // Both waits run together because each peer is server of one pipe and client of the
            // other. If they were awaited one after the other, two peers both waiting first for a
            // client on their server pipe would never reach their own client connect.
            await Task.WhenAll(
                WritingStream.WaitForConnectionAsync(cancellationToken),
                ReadingStream.ConnectAsync(cancellationToken)).ConfigureAwait(false);
            _logger?.LogInformation("{Mode} pipe manager connected", Mode);
            _streamManager.BindToStreams(ReadingStream, WritingStream);
            // Restarting the timer here makes the idle timeout and the ping interval count from
            // the moment of connection.
            Timer.Restart();
            // Both loops run unawaited, so ConnectAsync returns once the pipes connect; each loop
            // calls Disconnect when it ends.
            _ = StartListeningAsync();
            if (PingEnabled && Mode == PipeManagerMode.First) { _ = StartPingingAsync(); }
        }

        private async Task StartListeningAsync()
        {
            while (IsOnline)
            {
                // The check runs before every read, so an idle link or an unacknowledged send ends
                // the loop even while reads keep timing out.
                if (IsTimeoutExpired()) { break; }
                try
                {
                    var message = await ReadFromPipeAsync();
                    Timer.Restart();
                    // The handler chain runs on the thread pool without being awaited. The next
                    // read therefore starts at once, handlers for different messages may run at
                    // the same time, and exceptions from handlers stay inside their task.
                    Task.Run(() => ConsumeMessage(message));
                }
                catch (OperationCanceledException)
                {
                    // A read that ran out its deadline lands here. Unless the overall timeout has
                    // passed, the loop waits one PingRate and reads again.
                    if (IsTimeoutExpired()) { break; }
                    await Task.Delay(PingRate);
                }
                catch (Exception e)
                {
                    _logger?.LogError(e, "Error while reading from stream");
                    break;
                }
            }
            // Reached on timeout, on a read error or when a pipe drops. Disconnect then leads to a
            // reconnect unless one is already running.
            Disconnect();
        }

        private bool IsTimeoutExpired()
        {
            if (!IsTimeoutEnabled) { return false; }
            // For example, with Timeout 30 s and the last message read 31 s ago this returns true.
            // It also returns true when any tracked send has gone unacknowledged for its Timeout.
            return Timer.Elapsed > Timeout || IsSentMessagesTimeout();
        }

        private void ConsumeMessage(IPipeMessage message)
        {
            var handlers = Handlers.Where(handler => handler.CanHandle(message));
            foreach (var handler in handlers)
            {
                _logger?.LogTrace("{Handler} fired with message {MessageId}", handler, message.Id);
                // A handler returning false lets the next matching handler see the same message.
                if (handler.Handle(message)) { break; }
            }
        }

        /// <summary>
        /// Raises MessageReceived first, then acknowledges with a DataReceivedMessage wrapping the
        /// original so the sender can drop its tracking entry. The acknowledgment write is not
        /// awaited.
        /// </summary>
        private void HandleDataMessage(DataMessage message)
        {
            OnMessageReceived(message);
            _ = WriteToPipeAsync(new DataReceivedMessage(message));
        }

        private void HandleDataReceivedMessage(DataReceivedMessage message)
        {
            // Removing the entry stops that send from counting toward IsSentMessagesTimeout. An
            // unknown id throws inside the thread-pool task that the listener started for
            // ConsumeMessage.
            if (IsTimeoutEnabled && !SentMessages.TryRemove(message.PreviousMessage.Id, out _))
            {
                throw new ArgumentException($"Message {message.Id} was not sent");
            }
        }

        private void Execute(IExecutedMessage executedMessage)
        {
            // The message runs its own Execute against this manager. The CompletedMessage built
            // from it then goes back so the peer's SendAndWaitAsync can finish.
            executedMessage.Execute(this);
            _ = WriteToPipeAsync(new CompletedMessage(executedMessage));
        }

        private ExecutedMessageMonitor TryGetMonitor(Guid messageId)
        {
            // Returns null when no SendAndWaitAsync is waiting on that id. CompletedMessageHandler
            // receives this method as its lookup.
            return ExecutingMessages.TryGetValue(messageId, out var monitor) ? monitor : null;
        }

        private bool IsSentMessagesTimeout()
        {
            if (!IsTimeoutEnabled) { return false; }
            // One expired monitor is enough to report a timeout.
            return !SentMessages.IsEmpty && SentMessages.Values.Any(sm => sm.IsTimeoutExpired());
        }

        private async Task WriteToPipeAsync(IPipeMessage message)
        {
            // The deadline is PingRate when pings are on, else Timeout when set, else one second.
            // For example, pings off with Timeout 10 s gives 10 s. The deadline covers both the
            // wait for the write lock and the write itself.
            TimeSpan messageTimeout = PingEnabled ? PingRate : (IsTimeoutEnabled ? Timeout : TimeSpan.FromSeconds(1));
            using var cts = new CancellationTokenSource(messageTimeout);

            // The lock wait sits outside the try. A cancellation there therefore leaves as
            // OperationCanceledException, with no release and no InvalidOperationException
            // wrapping.
            await _writeSemaphore.WaitAsync(cts.Token).ConfigureAwait(false);
            try
            {
                await _streamManager.WriteAsync(message, cts.Token).ConfigureAwait(false);
                _logger?.LogTrace("Message {0} written to Pipe", message.Id);
            }
            catch (Exception e)
            {
                _logger?.LogError(e, "Error while writing to stream");
                // Any failure of the write itself, cancellation included, leaves as
                // InvalidOperationException with the original as its inner exception.
                throw new InvalidOperationException("Error while writing to stream", e);
            }
            finally
            {
                _writeSemaphore.Release();
            }
        }

        /// <summary>
        /// Uses the same deadline rule as WriteToPipeAsync. The stream argument is passed straight
        /// to the stream manager; the listener calls this without one.
        /// </summary>
        private async Task<IPipeMessage> ReadFromPipeAsync(Stream? stream = null)
        {
            TimeSpan messageTimeout = PingEnabled ? PingRate : (IsTimeoutEnabled ? Timeout : TimeSpan.FromSeconds(1));
            using var cts = new CancellationTokenSource(messageTimeout);
            await _readSemaphore.WaitAsync(cts.Token).ConfigureAwait(false);
            try
            {
                // A read object that is not an IPipeMessage throws InvalidCastException, which the
                // listener's general catch turns into the end of listening.
                return (IPipeMessage)await _streamManager.ReadAsync(stream, cts.Token).ConfigureAwait(false);
            }
            finally
            {
                _readSemaphore.Release();
            }
        }

        private void OnMessageReceived(IPipeMessage pipeData)
        {
            MessageReceived.Invoke(this, new PipeDataEventArgs(pipeData));
        }

        private async Task ReconnectAsync(CancellationToken token = default)
        {
            int numberOfTries = 1;
            // A NumberOfTries of 0 retries without limit. With 3, attempts 1 to 3 run, and after
            // the third failure the method returns with the manager still offline.
            while (ReconnectPolicy.NumberOfTries == 0 || numberOfTries <= ReconnectPolicy.NumberOfTries)
            {
                try
                {
                    // Each attempt gets new stream objects in place of the closed ones.
                    ReadingStream = new NamedPipeClientStream(
                   LocalComputer,
                   ReadingPipeName,
                   PipeDirection.In,
                   PipeOptions.Asynchronous);
                    WritingStream = NativeNamedPipe.CreateNamedPipeServerStream(
                        WritingPipeName,
                        PipeDirection.Out,
                        -1,
                        PipeOptions.Asynchronous);
                    using var attemptTokenSource = CancellationTokenSource.CreateLinkedTokenSource(token);
                    attemptTokenSource.CancelAfter(TimeSpan.FromSeconds(100));
                    // ConnectAsync dispatches by mode, so in echo server mode this attempt runs
                    // the accept loop instead.
                    await ConnectAsync(attemptTokenSource.Token);
                    _streamManager.BindToStreams(ReadingStream, WritingStream);
                }
                catch (Exception exception)
                {
                    _logger?.LogError(exception, "Reconnect exception.");
                }

                // Success is judged by IsOnline, not by whether an exception was thrown.
                if (IsOnline)
                {
                    _reconnecting = false;
                    return;
                }

                // A failed attempt closes whichever of its streams got connected, then waits
                // RetryEvery before trying again.
                ClosePipes();
                await Task.Delay(ReconnectPolicy.RetryEvery);

                // With an unlimited policy the counter never advances, so the loop condition stays
                // true.
                if (ReconnectPolicy.NumberOfTries == 0) { continue; }
                numberOfTries++;
            }
        }

        private async Task TryReconnectAsync()
        {
            // When reconnecting is disabled, a dropped manager stays offline.
            if (ReconnectPolicy.Enabled)
            {
                // The semaphore lets only one caller at a time run the reconnect body.
                await _reconnectSemaphore.WaitAsync();
                if (!_reconnecting)
                {
                    // ReconnectAsync gives a 100 s limit to each connection wait. Retries after a
                    // cancelled wait still follow the retry policy.
                    _reconnecting = true;
                    await ReconnectAsync();
                    _reconnecting = false;
                }
                _reconnectSemaphore.Release();
            }
        }

        private void OnDisconnected()
        {
            _logger?.LogInformation("Disconnected from pipe");
            // The timer stops before Disconnected is raised, and Disconnected's first subscriber
            // starts TryReconnectAsync.
            Timer.Stop();
            Disconnected(this, EventArgs.Empty);
        }

        public void Disconnect()
        {
            // Loops that end during a reconnect attempt therefore neither close the new streams
            // nor raise Disconnected again.
            if (_reconnecting) { return; }
            // Clearing this ends the echo accept loop once its current connection wait returns.
            _isEchoServerRunning = false;
            ClosePipes();
            OnDisconnected();
        }

        private void ClosePipes()
        {
            // Only connected streams are closed.
            if (WritingStream.IsConnected) { WritingStream.Close(); }
            if (ReadingStream.IsConnected) { ReadingStream.Close(); }
        }

        public void Dispose() => ClosePipes();


        public override string ToString()
        {
            var isOnline = IsOnline ? "Online" : "Offline";
            return $"[{nameof(PipeManager)}]({Mode}:{isOnline} - Reading:({ReadingPipeName}); Wrinting:({WritingPipeName}))";
        }

        public async Task SendEchoMessageAsync(HandshakeMessage message, CancellationToken cancellationToken)
        {
            // Replaces ReadingStream with a two-way client to the echo pipe name from
            // PipeNameHelper, sends InstanceId as text and waits for one line back.
            ReadingStream = new NamedPipeClientStream(LocalComputer,
                PipeNameHelper.GetEchoServerPipeName(),
                PipeDirection.InOut,
                PipeOptions.Asynchronous);
            await ReadingStream.ConnectAsync(cancellationToken);
            await using var writer = new StreamWriter(ReadingStream);
            using var reader = new StreamReader(ReadingStream);
            writer.AutoFlush = true;
            await writer.WriteAsync(message.InstanceId);
            // HandleEchoClientAsync echoes without a newline, so against it this read finishes
            // when the server disconnects.
            await reader.ReadLineAsync(cancellationToken);
        }

        /// <summary>
        /// A client message longer than this is only partly read and echoed.
        /// </summary>
        private const int EchoServerBufferSize = 512;
        
        private readonly Action<IHandshakeMessage>? _callbackHandler;
        private bool _isEchoServerRunning;
        private readonly bool _isEchoClient;
        private readonly bool _isEchoServer;
        private readonly string _echoServerPipeName;

        private async Task ConnectEchoServerAsync(CancellationToken cancellationToken)
        {
            _logger?.LogInformation("ConnectEchoServerAsync starting...");

            while (_isEchoServerRunning)
            {
                // Each pass creates a new server instance under the same name, waits for one
                // client and hands it off unawaited. The next client can therefore connect while
                // earlier ones are still being served.
                var pipeServer = NativeNamedPipe.CreateNamedPipeServerStream(_echoServerPipeName,
                    PipeDirection.InOut,
                    -1,
                    PipeOptions.Asynchronous);
                _logger?.LogInformation("Echo server started.");

                // Cancellation ends the loop by throwing here, since _isEchoServerRunning is
                // checked only between connections.
                await pipeServer.WaitForConnectionAsync(cancellationToken);
                _logger?.LogInformation("Echo client connected.");

                _ = HandleEchoClientAsync(pipeServer);
            }
        }

        private async Task HandleEchoClientAsync(NamedPipeServerStream pipeServer)
        {
            try
            {
                // The server instance is disposed when the handler exits, whether it returned or
                // threw.
                await using var _ = pipeServer;
                var buffer = new Memory<byte>(new byte[EchoServerBufferSize]);
                // A single read echoes only what the client has written by then, up to
                // EchoServerBufferSize bytes; a read of 0 bytes sends nothing back.
                var bytesRead = await pipeServer.ReadAsync(buffer);
                if (bytesRead > 0)
                {
                    string received = Encoding.UTF8.GetString(buffer.Span.Slice(0, bytesRead));
                    byte[] bytesToEcho = Encoding.UTF8.GetBytes(received);
                    await pipeServer.WriteAsync(bytesToEcho.AsMemory(0, bytesToEcho.Length));
                    await pipeServer.FlushAsync();
                    // Here PipeData is the raw string rather than an IPipeMessage, so subscribers
                    // have to check its type.
                    MessageReceived.Invoke(this, new PipeDataEventArgs(received));
                    pipeServer.Disconnect();
                }
            }
            catch (IOException ioException)
            {
                _logger?.LogError(ioException, "Connection error: {MessageError}. \nStackTrace: {Stacktrace}", ioException.Message, ioException.StackTrace);
            }
            finally
            {
                _logger?.LogInformation("Echo client disconnected.");
            }
        }

        /// <summary>
        /// Without a callback in the options, handshake messages are dropped.
        /// </summary>
        private void HandleHandshakeMessage(IHandshakeMessage message) => _callbackHandler?.Invoke(message);
        
        public TimeSpan PingRate { get; }

        public bool PingEnabled { get; }

        private async Task StartPingingAsync()
        {
            while (IsOnline)
            {
                // The loop wakes every PingRate. It sends a ping only when nothing has been read
                // for longer than PingRate, because the listener restarts Timer on each message.
                // For example, with PingRate 5 s, a last read 7 s ago triggers a ping and a last
                // read 2 s ago does not.
                if (IsTimeoutEnabled && Timer.Elapsed > Timeout) { break; }
                if (Timer.Elapsed > PingRate)
                {
                    _logger?.LogTrace("Ping send");
                    try
                    {
                        await WriteToPipeAsync(PingMessage.Default);
                    }
                    catch (Exception e)
                    {
                        // A failed ping is logged and the loop goes on; only going offline or
                        // idling past Timeout ends it.
                        _logger?.LogError(e, "Error while sending ping");
                    }
                }
                await Task.Delay(PingRate);
            }
            Disconnect();
        }

        private void InitializePinging()
        {
            if (Mode == PipeManagerMode.First)
            {
                Handlers.Add(new PongMessageHandler());
#pragma warning disable 4014
                StartPingingAsync();
#pragma warning restore 4014
            }
            else
            {
                Handlers.Add(new PingMessageHandler(_ => { WriteToPipeAsync(PongMessage.Default); }));
            }
        }

        public Guid Send(object sendData)
        {
            DataMessage dataMessage = new(sendData);

            // Tracking starts before the write, so the listener can detect a missing
            // acknowledgment. TryAdd fails only if a monitor with this Id is already present.
            if (IsTimeoutEnabled && 
                !SentMessages.TryAdd(dataMessage.Id, new SentMessageMonitor(dataMessage.Id, dataMessage, Timeout)))
            {
                    throw new InvalidOperationException("Cannot add to concurrent dictionary");
            }
            try
            {
                // Blocks the caller until the write finishes; a failed write reaches this catch.
                SendAsync(dataMessage).Wait();

            }
            catch (Exception e)
            {
                _logger?.LogError(e, "Error while send");
                // Task.Wait wraps the failure in AggregateException, which becomes the inner
                // exception here.
                throw new PipeSendException("Error while send", e);
            }
            // This id is later matched against an acknowledgment's PreviousMessage.Id.
            return dataMessage.Id;
        }

        /// <summary>
        /// Unlike Send, this does not register a SentMessageMonitor, so the message is not subject
        /// to the acknowledgment timeout. Every failure is rethrown as PipeSendException.
        /// </summary>
        public async Task SendAsync(IPipeMessage message)
        {
            try
            {
                await WriteToPipeAsync(message);
            }
            catch (IOException ioException)
            {
                _logger?.LogError(ioException, "Error while send");
                throw new PipeSendException("Error while send", ioException);
            }
            catch (Exception e)
            {
                _logger?.LogError(e, "Error while send");
                throw new PipeSendException("Error while send", e);
            }
        }

        public async Task<T> SendAndWaitAsync<T>(T message, CancellationToken cancellationToken = default)
            where T : IExecutedMessage
        {
            ExecutedMessageMonitor messageMonitor = new(message.Id);
            // The monitor is registered before the write, so a fast reply still finds it through
            // TryGetMonitor.
            ExecutingMessages.TryAdd(messageMonitor.Id, messageMonitor);
            await WriteToPipeAsync(message);
            await messageMonitor.IsCompleted.Task;
            ExecutingMessages.TryRemove(messageMonitor.Id, out _);
            // The reply's UpdatedMessage is cast back to the caller's message type.
            return (T)messageMonitor.ReturnedMessage.UpdatedMessage;
        }
        
        public static readonly Type[] DefaultTypes = { typeof(string), typeof(IPipeMessage), typeof(PipeMessage), typeof(PingMessage), typeof(PongMessage), typeof(DataMessage), typeof(DataReceivedMessage), typeof(CompletedMessage), typeof(JsonData), typeof(WebHostMessage) };
    }
}
