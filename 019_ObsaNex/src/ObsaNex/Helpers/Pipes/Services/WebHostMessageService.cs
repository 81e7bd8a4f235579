/*
 * Connects to a web host over named pipes and sends request messages that wait for one reply each.
 * A connect first sends a handshake carrying the instance id through an echo client, then builds a
 * point-to-point pipe manager whose MessageReceived handler completes the single pending reply
 * source. A one-slot semaphore serializes sends because replies are matched only by being the one
 * pending wait. A wait ends with the host's reply, a "{}" default from a timer or ManualReset, or
 * the caller's cancellation. A failed send marks the connection as errored, reconnects under a new
 * id, reports the id change to the host, and resends.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using CodeContractor.FeatureManagement;
using CodeContractor.JsonServices;
using ObsaNex.Helpers.Pipes.Exceptions;
using ObsaNex.Helpers.Pipes.Managers;
using ObsaNex.Helpers.Pipes.Managers.Builders;
using ObsaNex.Helpers.Pipes.Managers.Events;
using ObsaNex.Helpers.Pipes.Messages.DataContract;
using ObsaNex.Helpers.Pipes.Options;
using ObsaNex.Helpers.Pipes.Services.Exceptions;
using ObsaNex.Helpers.Pipes.Utils;
using Splat;

namespace ObsaNex.Helpers.Pipes.Services;

/// <inheritdoc cref="IWebHostMessageService" />
public class WebHostMessageService : IWebHostMessageService
{
    private const string SpinnerResourceName = "ObsaNex.Helpers.Images.Spinner.gif";
    /// <summary>
    /// Serves both as the handshake timeout and as the reply timeout: 60000 ms is 60 s.
    /// </summary>
    private const int DefaultTimeoutMilliseconds = 60000;
    /// <summary>
    /// Polling interval for callers that find another caller already connecting.
    /// </summary>
    private const int ConnectWaitDelayMilliseconds = 100;

    /// <summary>
    /// Holds the spinner data URI; it stays empty until DefaultSpinner first reads the embedded
    /// resource.
    /// </summary>
    private string _spinnerSourceBase64;
    /// <summary>
    /// Written both inside and outside the lock (after the handshake and by SetErrorConnection), so
    /// volatile keeps the connect loop's reads current.
    /// </summary>
    private volatile WebHostConnectStatus _connectedStatus = WebHostConnectStatus.Disconnected;
    /// <summary>
    /// Sent in the handshake and used to derive the pipe names; it is replaced when a connect
    /// starts from the Error state.
    /// </summary>
    private string _instanceId = GenerateNewId();
    private IPipeManager? _pipeManager;
    /// <summary>
    /// Holds at most one outstanding reply, and every completer uses TrySetResult, so the first
    /// result wins and later ones are dropped.
    /// </summary>
    private TaskCompletionSource<string?>? _pendingMessageResponse;
    private readonly SemaphoreSlim _messageProcessingLock = new(1, 1);
    private readonly object _connectStatusSync = new();

    /// <inheritdoc cref="IWebHostMessageService.DefaultSpinner" />
    public string DefaultSpinner
    {
        get
        {
            if (!string.IsNullOrEmpty(_spinnerSourceBase64))
            {
                return _spinnerSourceBase64;
            }

            // A missing resource raises WebHostSpinnerException instead of caching anything.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(SpinnerResourceName) ?? throw new WebHostSpinnerException())
            {
                using (MemoryStream ms = new())
                {
                    stream.CopyTo(ms);
                    byte[] bytes = ms.ToArray();
                    _spinnerSourceBase64 = $"data:image/gif;base64,{Convert.ToBase64String(bytes)}";
                    return _spinnerSourceBase64;
                }
            }
        }
    }

    /// <inheritdoc cref="IWebHostMessageService.ConnectToWebHostAsync" />
    public async Task ConnectToWebHostAsync()
    {
        // With the feature off this returns without a pipe, so sends then fail with
        // InvalidOperationException.
        if (!RpaFeatureManager.Default.IsEnabled(Features.PointToPointChannel))
        {
            return;
        }

        // Returns if already connected, claims the connect if Disconnected or Error, or otherwise
        // sleeps 100 ms and checks again.
        while (true)
        {
            lock (_connectStatusSync)
            {
                if (_connectedStatus == WebHostConnectStatus.Connected)
                {
                    return;
                }

                if (_connectedStatus != WebHostConnectStatus.Connecting)
                {
                    if (_connectedStatus == WebHostConnectStatus.Error)
                    {
                        // A new id after an error yields new pipe names for the reconnect.
                        _instanceId = GenerateNewId();
                    }

                    // The status is set before the handshake so other callers wait in this loop instead
                    // of starting their own connect.
                    _connectedStatus = WebHostConnectStatus.Connecting;
                    break;
                }
            }

            await Task
                .Delay(ConnectWaitDelayMilliseconds)
                .ConfigureAwait(false);
        }

        try
        {
            using var timeoutConnectCancellation = new CancellationTokenSource(TimeSpan.FromMilliseconds(DefaultTimeoutMilliseconds));
            var echoClient = new PipeManagerBuilder(PipeManagerMode.First)
                .WithEchoClient()
                .Build();

            try
            {
                await echoClient
                    .SendEchoMessageAsync(new HandshakeMessage { InstanceId = _instanceId }, timeoutConnectCancellation.Token)
                    .ConfigureAwait(false);
            }
            catch (ObjectDisposedException)
            {
                // Fallthrough, timed out (-ish)
            }

            // The handshake counts as timed out once the 60 s token has fired, whether the echo
            // call returned or threw ObjectDisposedException.
            if (timeoutConnectCancellation.IsCancellationRequested)
            {
                throw new WebHostConnectException("Error connecting to webhost.", new TimeoutException());
            }

            // The data pipe is built only after the handshake succeeds, with names taken from the
            // current instance id.
            _pipeManager = CreatePointToPointPipeManager();
            _pipeManager.MessageReceived += OnMessageReceived;
            await _pipeManager.ConnectAsync().ConfigureAwait(false);
        }
        catch (Exception e)
        {
            // Any failure sets Error, so the next connect generates a new id and retries.
            _connectedStatus = WebHostConnectStatus.Error;
            throw new WebHostConnectException("Connection error.", e);
        }

        _connectedStatus = WebHostConnectStatus.Connected;
    }

    /// <inheritdoc cref="IWebHostMessageService.SendMessageAndWaitSourceAsync" />
    public async Task<string> SendMessageAndWaitSourceAsync(object message, CancellationToken cancellationToken = default)
    {
        return await SendAndAwaitPipeResponseAsync(message, cancellationToken)
            .ConfigureAwait(false);
    }

    /// <inheritdoc cref="IWebHostMessageService.SendMessageAndWaitAsync" />
    public async Task<JsonObject> SendMessageAndWaitAsync(object message, CancellationToken cancellationToken = default)
    {
        return new JsonObject(await SendAndAwaitPipeResponseAsync(message, cancellationToken)
            .ConfigureAwait(false));
    }

    private async Task<string> SendAndAwaitPipeResponseAsync(object message, CancellationToken cancellationToken)
    {
        await ConnectToWebHostAsync()
            .ConfigureAwait(false);

        // Still null when the feature flag is off.
        if (_pipeManager is null)
        {
            throw new InvalidOperationException("Pipe is not connected.");
        }

        // Taken after connecting; if the caller cancels here, the exception leaves before the try,
        // so nothing is released.
        await _messageProcessingLock
            .WaitAsync(cancellationToken)
            .ConfigureAwait(false);

        // Stops the timeout timer once the call ends, whichever way it ends.
        using var cts = new CancellationTokenSource();
        bool lockReleased = false;

        try
        {
            try
            {

                async Task TimeoutTask()
                {
                    await SendDefaultResponseOnTimeoutAsync(DefaultTimeoutMilliseconds, cts.Token)
                        .ConfigureAwait(false);
                }

                // The 60 s default-reply timer runs only when the caller's token cannot be
                // canceled; otherwise that token bounds the wait.
                if (!cancellationToken.CanBeCanceled)
                {
                    Task.Run(TimeoutTask, cancellationToken);
                }

                // Created before SendAsync so that a fast reply finds it; asynchronous
                // continuations keep the receive handler from running this method's continuation
                // inline.
                _pendingMessageResponse = new TaskCompletionSource<string?>(TaskCreationOptions.RunContinuationsAsynchronously);
                await _pipeManager
                    .SendAsync(new DataMessage(message))
                    .ConfigureAwait(false);

                // Cancellation throws OperationCanceledException, and the finally block still
                // clears the pending reply and frees the lock.
                string? responseResult = await _pendingMessageResponse.Task
                    .WaitAsync(cancellationToken)
                    .ConfigureAwait(false);
                cts.Cancel();

                // Every completer supplies a non-null string, either the reply text or "{}".
                return responseResult!;
            }
            catch (PipeSendException)
            {
                cts.Cancel();
                // The old id is captured before the reconnect replaces it.
                var instanceId = _instanceId;
                SetErrorConnection();
                await ConnectToWebHostAsync()
                    .ConfigureAwait(false);
                // Reports the id change to the host as "change:old:new" over the new pipe.
                var request = new WebHostMessage($"change:{instanceId}:{_instanceId}");
                await _pipeManager
                    .SendAsync(request)
                    .ConfigureAwait(false);
                // The recursive call takes the lock again, so it is released first; lockReleased
                // stops the finally block from releasing it twice.
                _messageProcessingLock.Release();
                lockReleased = true;

                return await SendAndAwaitPipeResponseAsync(message, cancellationToken)
                    .ConfigureAwait(false);
            }
        }
        finally
        {
            // The short delay runs before the pending response is cleared. The response is cleared
            // and the lock released only while this call still holds the lock, because the resend
            // path has already released it before recursing and another caller may hold it now.
            cts.Cancel();
            // A late reply arriving within these 30 ms still finds the old source and is ignored
            // by TrySetResult.
            await Task.Delay(30)
                .ConfigureAwait(false);

            if (!lockReleased)
            {
                _pendingMessageResponse = null;

                // Releases only while the slot is actually taken, which keeps the count from
                // rising above one.
                if (IsOperationInProgress())
                {
                    _messageProcessingLock.Release();
                }
            }
        }
    }

    /// <inheritdoc cref="IWebHostMessageService.GetInstanceId" />
    public string GetInstanceId()
    {
        return _instanceId;
    }

    /// <inheritdoc cref="IWebHostMessageService.ManualReset" />
    public void ManualReset()
    {
        // In some situations (lost response etc.), the WebHost asynchronous message wait mechanism is terminated
        Task.Run(() => SendDefaultResponseOnTimeoutAsync(0, default));
    }

    /// <inheritdoc cref="IWebHostMessageService.SetErrorConnection" />
    public void SetErrorConnection()
    {
        // The next ConnectToWebHostAsync call will reconnect with a fresh id.
        _connectedStatus = WebHostConnectStatus.Error;
    }

    private void OnMessageReceived(object? sender, PipeDataEventArgs e)
    {
        object? pipeData = e?.PipeData;

        // Null event data or any payload other than a DataMessage throws.
        if (pipeData is not DataMessage message)
        {
            throw new ArgumentNullException(nameof(e));
        }

        // Strips null characters from both ends of the text; a null payload becomes "{}".
        string messageDataSource = message.PipeData?.ToString()?.Trim('\0') ?? GetDefaultResponse();
        // Does nothing when no send is waiting.
        _pendingMessageResponse?.TrySetResult(messageDataSource);
    }

    /// <summary>
    /// Called with 0 by ManualReset, it completes the pending wait at once with "{}".
    /// </summary>
    private async Task SendDefaultResponseOnTimeoutAsync(int timeout, CancellationToken cancellationToken)
    {
        try
        {
            await Task
                .Delay(timeout, cancellationToken)
                .ConfigureAwait(false);

            // Guards against the token firing right as the delay completes.
            if (!cancellationToken.IsCancellationRequested)
            {
                _pendingMessageResponse?.TrySetResult(GetDefaultResponse());
            }
        }
        catch (OperationCanceledException)
        {
            // ignore
        }
    }

    private IPipeManager CreatePointToPointPipeManager()
    {
        var (communicationStreamName, transportStreamName) = PipeNameHelper.GetPipeNames(_instanceId);

        // The pipe has no timeout and no pings, and it retries the connection every second.
        return new PipeManagerBuilder(PipeManagerMode.First)
            .WithNames(communicationStreamName, transportStreamName)
            .WithoutTimeout()
            .WithoutPings()
            .WithReconnection(TimeSpan.FromSeconds(1), default)
            .Build();
    }

    private bool IsOperationInProgress()
    {
        // A count of 0 means that the single slot is held.
        return _messageProcessingLock.CurrentCount == 0;
    }

    private static string GetDefaultResponse() => "{}";

    /// <summary>
    /// The "N" format gives 32 hex digits without hyphens.
    /// </summary>
    private static string GenerateNewId() => Guid.NewGuid().ToString("N");
}
