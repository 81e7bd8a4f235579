/*
 * Relays JSON messages between client sockets bound to instance ids and extension sockets, using
 * IRouter for instance-to-socket mapping and IConnectionManager for connections and broadcasts.
 * StartAsync subscribes three handlers to the socket server and starts its loop. Instance messages
 * run under a per-instance semaphore. Base64 data payloads are decoded and forwarded on a
 * background task to the instance's extension sockets, falling back to free connections when none
 * is active or every send fails. Messages coming back from extension sockets pass through
 * service-key handling, expected event-catch replies and broadcast tracking, and are then routed
 * to instance clients. Disconnects clean up router and connection state.
 */
#pragma warning disable CS4014
using CodeContractor.JsonServices;
using ObsaNex.Helpers.Pipes.Messages.DataContract;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using WebMessagingHost.Route;

namespace WebMessagingHost.Services
{
    /// <summary>
    /// Web host service
    /// </summary>
    public class WebHostService : IHostedService
    {
        /// <summary>
        /// A message from an extension socket that starts with one of these keys is a service
        /// message. Replace strips the key before the rest is parsed.
        /// </summary>
        private const string WaitBrowserOperationKey = "#WaitStartBrowser#";
        private const string BindSocketOperationKey = "#BindSocket#";

        /// <summary>
        /// Fixed JSON replies written to instance clients. CheckMessage answers a Check request
        /// when the watcher holds no caught event.
        /// </summary>
        private const string DefaultDisconnectMessage = "{\"message\":\"disconnect\"}";
        private const string CompleteMessage = "{\"message\":\"complete\"}";
        private const string CheckMessage = "{\"message\":\"event not fired\"}";
        /// <summary>
        /// Compared case-insensitively, so "Undefined" is dropped as well, in the same way as an
        /// empty message.
        /// </summary>
        private const string UndefinedMessage = "undefined";
        /// <summary>
        /// Every forwarded data message waits this long before it competes for its instance
        /// semaphore.
        /// </summary>
        private const int MessageDelayMs = 10;

        private readonly IWebSocketServer _webSocketServer;
        private readonly Route.IRouter _router;
        private readonly IConnectionManager _connectionManager;
        private readonly ILogger<WebHostService> _logger;

        /// <summary>
        /// Maps an instance id to the client socket that last bound it. A rebind overwrites the
        /// entry, so replies always go to the newest socket.
        /// </summary>
        private readonly ConcurrentDictionary<string, WebSocket> _clients = new();
        /// <summary>
        /// Maps the socket id of each client that sent ClientBinding to its instance id. It marks
        /// instance-side sockets so that forwarding skips them, and it lets a disconnect delete the
        /// whole instance.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _instances = new();
        private readonly EventCatchWatcher _eventCatchWatcher = new();
        private readonly BroadcastManager _broadcastManager = new();
        /// <summary>
        /// Holds one SemaphoreSlim(1,1) per instance id, created on first use and kept for the
        /// service's lifetime.
        /// </summary>
        private readonly ConcurrentDictionary<string, SemaphoreSlim> _instanceSemaphores = new();
        /// <summary>
        /// Holds a FIFO per extension socket of the event-catch functions sent to it. Each later
        /// message from that socket consumes one entry and is treated as the reply to that request.
        /// </summary>
        private readonly ConcurrentDictionary<string, ConcurrentQueue<EventCatchFunction>> _pendingEventCatchResponses = new();

        /// <summary>
        /// Конструктор
        /// </summary>
        public WebHostService(
            IWebSocketServer webSocketServer,
            Route.IRouter router,
            IConnectionManager connectionManager,
            ILogger<WebHostService> logger)
        {
            _webSocketServer = webSocketServer;
            _router = router;
            _connectionManager = connectionManager;
            _logger = logger;
        }

        /// <summary>
        /// Start service operations
        /// </summary>
        public async Task StartAsync(CancellationToken cancellationToken)
        {
            _logger.LogInformation("WebHost starting...");

            // The handlers are async lambdas that the event source does not await, so each one
            // catches and logs its own exceptions, including JSON and base64 parse failures thrown
            // by the handlers.
            _webSocketServer.OnMessageReceived += async (s, e) =>
            {
                try
                {
                    await SocketServer_OnMessageReceivedAsync(e);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error in OnMessageReceived handler");
                }
            };
            _webSocketServer.OnInstanceMessageReceived += async (s, e) =>
            {
                try
                {
                    await SocketServer_OnMessageInstanceReceivedAsync(e);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error in OnInstanceMessageReceived handler");
                }
            };
            _webSocketServer.OnDisconnect += async (s, e) =>
            {
                try
                {
                    await SocketServer_OnDisconnectAsync(e);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error in OnDisconnect handler");
                }
            };

            // The server loop runs on a task that is not awaited, so StartAsync returns at once.
            // The token only matters if it is cancelled before Task.Run schedules the loop.
            _ = Task.Run(_webSocketServer.StartServerAsync, cancellationToken);

            _logger.LogInformation("WebHost started.");
        }

        /// <summary>
        /// Stop service operations
        /// </summary>
        public Task StopAsync(CancellationToken cancellationToken)
        {
            _logger.LogInformation("Server stopping...");

            // The event handlers stay attached. Only the server is told to stop.
            _webSocketServer.StopServer();

            _logger.LogInformation("WebHost stopped.");

            return Task.CompletedTask;
        }

        #region Private Methods

        /// <summary>
        /// The whole body runs under the instance semaphore, so binding, data and freeze requests
        /// for one instance are handled one at a time. A null deserialization result returns before
        /// the lock is taken. Invalid JSON throws to the handler's catch.
        /// </summary>
        private async Task SocketServer_OnMessageInstanceReceivedAsync(ConnectionMessage e)
        {
            var message = JsonSerializer.Deserialize<WebHostSocketMessage>(e.Message);
            if (message == null)
            {
                return;
            }

            var semaphore = GetInstanceSemaphore(message.InstanceId);
            await semaphore.WaitAsync();

            try
            {
                // Client Binding
                if (message.MessageType == WebHostMessageType.ClientBinding)
                {
                    var instanceId = message.InstanceId;
                    // AddOrUpdate replaces an existing socket for the instance, so a reconnecting
                    // client takes over delivery.
                    _ = _clients.AddOrUpdate(instanceId, e.Socket, (_, _) => e.Socket);
                    _router.CreateInstance(instanceId);
                    // The key is the socket id, so a second ClientBinding on the same socket keeps
                    // the first instance id.
                    _ = _instances.TryAdd(e.SocketId, instanceId);

                    await SendMessageAsync(instanceId, new DataMessage(CompleteMessage));
                }

                // Forward message from browser to extention
                if (message.MessageType == WebHostMessageType.Data)
                {
                    // A frozen instance, or one awaiting a bind, only gets the "frozen" reply. The
                    // early return still releases the semaphore through finally.
                    if (_router.IsFreezeInstance(message.InstanceId))
                    {
                        await SendMessageAsync(message.InstanceId, new DataMessage("{\"message\":\"frozen\"}"));
                        return;
                    }

                    if (_router.IsAwaitingBind(message.InstanceId))
                    {
                        await SendMessageAsync(message.InstanceId, new DataMessage("{\"message\":\"frozen\"}"));
                        return;
                    }

                    // Any broadcast tracking for this instance ends before a new command is
                    // forwarded.
                    _broadcastManager.StopHandling(message.InstanceId);

                    // Data carries base64-encoded UTF-8 JSON. Bad base64 throws FormatException,
                    // and the client gets no reply.
                    byte[] dataBytes = Convert.FromBase64String(message.Data);
                    string jsonString = Encoding.UTF8.GetString(dataBytes);
                    // Forwarding is queued on another task and takes this same semaphore later. It
                    // therefore runs only after this handler releases the lock.
                    DataMessageHandler(message.InstanceId, jsonString);
                }

                // Freez self instance
                if (message.MessageType == WebHostMessageType.WaitNewConnection)
                {
                    // Data is the base64 of a decimal millisecond count. For example, "5000" gives
                    // a 5-second freeze. A non-numeric value makes int.Parse throw.
                    byte[] milisecondstBytes = Convert.FromBase64String(message.Data);
                    var freezeMilliseconds = int.Parse(Encoding.UTF8.GetString(milisecondstBytes));

                    // Marks the instance as awaiting a bind and frozen. From then on, Data
                    // messages get "frozen" until router state changes. A #BindSocket# service
                    // message removes the freeze.
                    _router.SetAwaitingBind(message.InstanceId);
                    _router.AddFreezeInstance(message.InstanceId, TimeSpan.FromMilliseconds(freezeMilliseconds));

                    await SendMessageAsync(message.InstanceId, new DataMessage(CompleteMessage));
                }
            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>
        /// The order matters. Empty and "undefined" text is dropped first, then '#' service
        /// messages, then replies to tracked event-catch requests, then broadcast replies. Only
        /// what remains is routed to instance clients.
        /// </summary>
        private async Task SocketServer_OnMessageReceivedAsync(ConnectionMessage e)
        {
            _logger.LogTrace("Received from WebSocket: {SocketId} - {Message}\n\n", e.SocketId, e.Message);

            if (IsInvalidSocketMessage(e.Message))
            {
                return;
            }

            var message = e.Message;

            if (await HandleServiceMessageAsync(message, e.SocketId))
            {
                return;
            }

            if (ShouldSkipWatchedEventMessage(e.SocketId, message))
            {
                return;
            }

            var receive = new DataMessage(message);

            if (await TryHandleBroadcastSocketMessageAsync(e.SocketId, message, receive))
            {
                return;
            }

            var instanceIds = await GetTargetInstanceIdsAsync(e.SocketId, message, receive);

            await SendMessageToInstancesAsync(instanceIds, receive);
        }

        private static bool IsInvalidSocketMessage(string message)
        {
            return string.IsNullOrEmpty(message) || message.Equals(UndefinedMessage, StringComparison.InvariantCultureIgnoreCase);
        }

        private async Task<bool> HandleServiceMessageAsync(string message, string socketId)
        {
            // message[0] cannot fail here because IsInvalidSocketMessage has already rejected null
            // and empty text.
            if (message[0] != '#')
            {
                return false;
            }

            await ServiceMessageHandlerAsync(message, socketId);
            return true;
        }

        private bool ShouldSkipWatchedEventMessage(string socketId, string message)
        {
            // Whenever the socket has a pending entry, the message is consumed as that reply and
            // goes no further. Only replies to Check are passed to the watcher. Replies to Start
            // and Stop are discarded.
            if (!TryTakeExpectedEventCatchResponse(socketId, out var function))
            {
                return false;
            }

            if (function == EventCatchFunction.Check)
            {
                _eventCatchWatcher.HandleEventCatch(message);
            }

            return true;
        }

        private async Task<bool> TryHandleBroadcastSocketMessageAsync(string socketId, string message, DataMessage receive)
        {
            // A true result means the broadcast manager consumed the message. Otherwise a non-null
            // action can still name one instance that receives it directly.
            if (_broadcastManager.HandleBroadcastSocketMessage(socketId, message, out var broadcastAction))
            {
                return true;
            }

            var instanceId = broadcastAction?.InstanceId;
            if (instanceId == null)
            {
                return false;
            }

            // With AttachUrl the socket is linked to the instance, so its later messages route
            // through the normal mapping.
            if (broadcastAction!.BroadcastFunctions == BroadcastFunctions.AttachUrl)
            {
                _router.AddSocket(instanceId, socketId);
            }

            await SendMessageAsync(instanceId, receive);
            return true;
        }

        /// <summary>
        /// Non-empty mapped instances are returned as-is unless the message has tabId 0. A
        /// ClickElement event goes to the watcher and then to every instance. Anything else first
        /// goes to a pending broadcast instance, and the mapped ids (possibly empty) are still
        /// returned. For example, a tabId 0 message from a socket mapped to A reaches the broadcast
        /// instance and then A.
        /// </summary>
        private async Task<ICollection<string>> GetTargetInstanceIdsAsync(string socketId, string message, DataMessage receive)
        {
            var instanceIds = _router.GetInstanceIdsFromSocket(socketId);

            if (!CheckAllTabFunc(message) && instanceIds.Count > 0)
            {
                return instanceIds;
            }

            if (IsEventCatcherClick(message))
            {
                _eventCatchWatcher.HandleEventCatch(message);
                return _router.GetInstanceIds();
            }

            await SendBroadcastMessageAsync(socketId, receive);
            return instanceIds;
        }

        private async Task SendBroadcastMessageAsync(string socketId, DataMessage receive)
        {
            var broadcastInstanceId = _connectionManager.GetBroadcastInstance(socketId);
            if (string.IsNullOrEmpty(broadcastInstanceId))
            {
                return;
            }

            // The broadcast registration is removed before the send, so this reply consumes it.
            _connectionManager.RemoveBroadcast(broadcastInstanceId);
            await SendMessageAsync(broadcastInstanceId, receive);
        }

        private async Task SendMessageToInstancesAsync(ICollection<string> instanceIds, DataMessage receive)
        {
            // Sends are awaited one after another, in reverse of the order the router returned.
            foreach (var id in instanceIds.Reverse())
            {
                await SendMessageAsync(id, receive);
            }
        }

        /// <summary>
        /// A socket found in _instances is an instance client, so only the instance is deleted from
        /// the router. For an extension socket, its instance is looked up before RemoveSocket drops
        /// the mapping, and that instance is then sent the disconnect notice.
        /// </summary>
        private async Task SocketServer_OnDisconnectAsync(string socketId)
        {
            if (_instances.TryRemove(socketId, out var instanceId))
            {
                _router.DeleteInstance(instanceId);
                return;
            }

            string? id = _router.GetInstanceIdFromSocket(socketId);

            _router.RemoveSocket(socketId);
            _connectionManager.RemoveConnection(socketId);

            if (!string.IsNullOrEmpty(id))
            {
                await SendMessageAsync(id, new DataMessage(DefaultDisconnectMessage));
            }
        }

        private async Task ServiceMessageHandlerAsync(string message, string socketId)
        {
            _logger.LogTrace("{SocketId}: Service message processing started: {Message}", socketId, message);

            if (message.StartsWith(WaitBrowserOperationKey))
            {
                // The payload after the key is a JSON array of [instanceId, tabId] pairs. For
                // example, [["a","1"]] links this socket to instance a on tab 1. Entries that are
                // null or not of length 2 are skipped.
                var instances = JsonSerializer.Deserialize<string[][]>(message.Replace(WaitBrowserOperationKey, string.Empty));
                if (instances == null)
                {
                    _logger.LogTrace("Collection instances is null. Service message processing done.");
                    return;
                }

                foreach (var item in instances)
                {
                    if ((item != null) && (item.Length == 2))
                    {
                        string instanceId = item[0];
                        string tabId = item[1];

                        _router.AddSocket(instanceId, socketId);
                        _router.AddTab(instanceId, socketId, tabId);
                        _connectionManager.SetBindConnection(socketId);
                    }
                }
            }

            // The two keys cannot both prefix one message, so at most one block runs.
            if (message.StartsWith(BindSocketOperationKey))
            {
                var instanceId = message.Replace(BindSocketOperationKey, string.Empty);

                if (string.IsNullOrEmpty(instanceId))
                {
                    _logger.LogTrace("Binding failed. Service message processing done.");
                    return;
                }

                // Trim drops leading and trailing '#'. For example, "#BindSocket#abc#" becomes
                // "abc#" after Replace and then "abc".
                instanceId = instanceId.Trim('#');

                var instanceSemaphore = GetInstanceSemaphore(instanceId);
                // Taking the instance lock keeps the primary-socket change and unfreeze from
                // interleaving with instance messages or data processing for the same instance.
                await instanceSemaphore.WaitAsync();

                try
                {
                    _router.AddPrimarySocket(instanceId, socketId);
                    _router.RemoveFreezeInstance(instanceId);
                }
                finally
                {
                    instanceSemaphore.Release();
                }
            }

            _logger.LogTrace("{SocketId}: Service message processing done.", socketId);
        }

        private void DataMessageHandler(string instanceId, string jsonString)
        {
            _logger.LogTrace("Received message from pipe. {InstanceId}: {JsonString}", instanceId, jsonString);
            // The task is not awaited because the caller holds the instance semaphore, which is
            // not reentrant. Awaiting here would block until the 30-second timeout.
            _ = Task.Run(() => ProcessDataMessageAsync(instanceId, jsonString));
        }

        private async Task ProcessDataMessageAsync(string instanceId, string jsonString)
        {
            await Task.Delay(MessageDelayMs); // Add a small delay to smooth out message order

            var semaphore = GetInstanceSemaphore(instanceId);

            // On timeout the client gets an error, and the message is dropped without being
            // forwarded.
            if (!await TryWaitForMessageProcessingAsync(instanceId, semaphore))
            {
                return;
            }

            try
            {
                await ProcessDataMessageCoreAsync(instanceId, jsonString);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error processing message for instance {InstanceId}", instanceId);
                // Any failure reaches the client as {"error":"Error. ..."}. This includes the
                // SocketException that BroadcastHandlerAsync throws when no free connection takes
                // the message.
                await SendErrorMessageAsync(instanceId, "Error. " + ex.Message);
            }
            finally
            {
                semaphore.Release();
            }
        }

        private async Task<bool> TryWaitForMessageProcessingAsync(string instanceId, SemaphoreSlim semaphore)
        {
            if (await semaphore.WaitAsync(TimeSpan.FromSeconds(30)))
            {
                return true;
            }

            _logger.LogWarning("Timeout waiting for semaphore for instance {InstanceId}", instanceId);
            await SendErrorMessageAsync(instanceId, "Error. Timeout waiting for message processing for instance " + instanceId + ".");
            return false;
        }

        private async Task ProcessDataMessageCoreAsync(string instanceId, string jsonString)
        {
            // Starts from the router's sockets for the instance. Event-catch and broadcast
            // functions replace this with all connection ids.
            var socketIds = _router.GetSocketIds(instanceId);
            socketIds = await HandleCommonFunctionsAsync(instanceId, jsonString, socketIds);

            // Sockets without a connection, or not Open, are dropped from router and manager.
            // Instance-client sockets are skipped and are neither sent to nor removed.
            var activeSocketIds = GetActiveSocketIds(socketIds, out var inactiveSocketIds);
            RemoveInactiveSockets(inactiveSocketIds);

            // With no active socket, a checkVersion request gets "Unknown version". Anything else
            // is broadcast to free connections.
            if (activeSocketIds.Count == 0)
            {
                await HandleMissingActiveSocketsAsync(instanceId, jsonString);
                return;
            }

            // With exactly one active socket, that socket is used. With two or more, the router's
            // current list for the instance is used instead of the filtered list.
            activeSocketIds = GetSocketIdsForMessageSend(instanceId, activeSocketIds);

            var errorCount = await SendMessageToExtensionSocketsAsync(activeSocketIds, jsonString);
            // For example, two targets and two SocketExceptions give errorCount 2 ≥ 2, so the
            // message is broadcast. Other exception types propagate to the caller's catch.
            if (ShouldUseBroadcastAfterSend(jsonString, errorCount, activeSocketIds.Count))
            {
                await BroadcastHandlerAsync(instanceId, jsonString);
            }
        }

        private List<string> GetActiveSocketIds(ICollection<string> socketIds, out List<string> inactiveSocketIds)
        {
            // Distinct ensures each socket is classified once, even when the same id is listed
            // repeatedly.
            var activeSocketIds = new List<string>();
            inactiveSocketIds = new List<string>();

            foreach (var socketId in socketIds.Distinct())
            {
                if (_instances.ContainsKey(socketId))
                {
                    continue;
                }

                if (IsActiveSocket(socketId))
                {
                    activeSocketIds.Add(socketId);
                    continue;
                }

                inactiveSocketIds.Add(socketId);
            }

            return activeSocketIds;
        }

        private bool IsActiveSocket(string socketId)
        {
            var connection = _connectionManager.GetConnection(socketId);
            return (connection != null) && (connection.Socket.State == WebSocketState.Open);
        }

        private void RemoveInactiveSockets(ICollection<string> inactiveSocketIds)
        {
            foreach (var socketId in inactiveSocketIds)
            {
                _router.RemoveSocket(socketId);
                _connectionManager.RemoveConnection(socketId);
            }
        }

        private async Task HandleMissingActiveSocketsAsync(string instanceId, string jsonString)
        {
            if (IsCheckVersionFunction(jsonString))
            {
                await SendErrorMessageAsync(instanceId, "Error. Unknown version.");
                return;
            }

            await BroadcastHandlerAsync(instanceId, jsonString);
        }

        private List<string> GetSocketIdsForMessageSend(string instanceId, List<string> activeSocketIds)
        {
            if (activeSocketIds.Count <= 1)
            {
                return activeSocketIds;
            }

            return _router.GetSocketIds(instanceId).ToList();
        }

        /// <summary>
        /// Only sends that throw SocketException are counted, and each such socket is already
        /// removed by the try method.
        /// </summary>
        private async Task<int> SendMessageToExtensionSocketsAsync(ICollection<string> socketIds, string jsonString)
        {
            var errorCount = 0;

            foreach (var socketId in socketIds)
            {
                if (!await TrySendMessageToExtensionSocketAsync(socketId, jsonString))
                {
                    errorCount++;
                }
            }

            return errorCount;
        }

        private async Task<bool> TrySendMessageToExtensionSocketAsync(string socketId, string jsonString)
        {
            try
            {
                await SendTrackedMessageToExtensionAsync(socketId, jsonString);
                return true;
            }
            catch (SocketException ex)
            {
                _logger.LogWarning(ex, "Failed to send to socket {SocketId}: {Message}", socketId, ex.Message);
                _router.RemoveSocket(socketId);
                _connectionManager.RemoveConnection(socketId);
                return false;
            }
        }

        private static bool ShouldUseBroadcastAfterSend(string jsonString, int errorCount, int activeSocketCount)
        {
            // Event-catch functions are always broadcast as well, whatever the send results.
            return EventCatchWatcher.GetEventCatchFunction(jsonString) != EventCatchFunction.None ||
                (errorCount >= activeSocketCount);
        }

        private async Task SendErrorMessageAsync(string instanceId, string message)
        {
            // The text is wrapped as {"error": message} through an anonymous object, so quotes in
            // it are escaped.
            await SendMessageAsync(instanceId, new DataMessage(JsonSerializer.Serialize(new { error = message })));
        }

        /// <summary>
        /// For an event-catch function, targets become all connections, and the watcher reply goes
        /// to the instance immediately. For a broadcast function, targets become all connections.
        /// Highlight then sends "complete" to every instance, while other functions start tracking
        /// with a snapshot of the connection ids.
        /// </summary>
        private async Task<ICollection<string>> HandleCommonFunctionsAsync(string instanceId, string jsonString, ICollection<string> socketIds)
        {
            var eventCatchFunction = EventCatchWatcher.GetEventCatchFunction(jsonString);

            if (eventCatchFunction != EventCatchFunction.None)
            {
                socketIds = _connectionManager.GetAllConnectionIds();
                await HandleEventCatcherLoopAsync(instanceId, eventCatchFunction);
            }

            var broadcastFunction = BroadcastManager.GetBroadcastFunction(jsonString);

            if (broadcastFunction != BroadcastFunctions.None)
            {
                socketIds = _connectionManager.GetAllConnectionIds();
                if (broadcastFunction == BroadcastFunctions.Highlight)
                {
                    var message = new DataMessage(CompleteMessage);
                    await SendMessageAllInstanceAsync(message);
                }
                else
                {
                    _broadcastManager.StartHandling(instanceId, socketIds.ToArray(), broadcastFunction);
                }
            }

            return socketIds;
        }

        private async Task HandleEventCatcherLoopAsync(string instanceId, EventCatchFunction eventCatchFunction)
        {
            if (eventCatchFunction == EventCatchFunction.Start)
            {
                _eventCatchWatcher.Start();
                await SendMessageAsync(instanceId, new DataMessage(CompleteMessage));
            }

            if (eventCatchFunction == EventCatchFunction.Check)
            {
                // Returns the caught event if one is waiting, otherwise the fixed "event not
                // fired" text.
                var eventCatchMessage = _eventCatchWatcher.TryTakeMessage(out var message) ? message : CheckMessage;
                await SendMessageAsync(instanceId, new DataMessage(eventCatchMessage));
            }

            if (eventCatchFunction == EventCatchFunction.Stop)
            {
                _eventCatchWatcher.Reset();
                await SendMessageAsync(instanceId, new DataMessage(CompleteMessage));
            }
        }

        private async Task BroadcastHandlerAsync(string instanceId, string jsonString)
        {
            // A non-zero tabId yields an empty list, so the method throws SocketException at once.
            List<string> broadcastSoketIds = GetBroadcastSockets(jsonString);
            if (broadcastSoketIds.Count == 0)
            {
                throw new SocketException();
            }

            // The instance is registered before any send, so the first reply from one of these
            // sockets can be routed back through SendBroadcastMessageAsync.
            _connectionManager.AddBroadcastInstance(instanceId, broadcastSoketIds);

            var errorCount = 0;
            foreach (var socketId in broadcastSoketIds)
            {
                if (!_instances.ContainsKey(socketId))
                {
                    try
                    {
                        await SendTrackedMessageToExtensionAsync(socketId, jsonString);
                    }
                    catch
                    {
                        // A socket that fails is removed from the broadcast. If every listed
                        // socket failed, the method throws.
                        _connectionManager.RemoveBroadcastSocket(socketId);
                        errorCount++;
                    }
                }
            }

            if (broadcastSoketIds.Count == errorCount)
            {
                throw new SocketException();
            }
        }

        private List<string> GetBroadcastSockets(string jsonString)
        {
            var broadcastSoketIds = new List<string>();

            var json = System.Text.Json.Nodes.JsonNode.Parse(jsonString);

            // tabId 0 means all tabs, and only that case selects the connection manager's free
            // connections.
            var tabId = json!["tabId"].GetValueOrDefault<int>();

            // For all tabs
            if (tabId == 0)
            {
                broadcastSoketIds.AddRange(_connectionManager.GetFreeConnection());
            }

            return broadcastSoketIds;
        }

        /// <summary>
        /// Returns true only when message.eventType is the string "ClickElement". Unparsable JSON
        /// or a non-string value gives false.
        /// </summary>
        private bool IsEventCatcherClick(string jsonString)
        {
            if (string.IsNullOrWhiteSpace(jsonString))
            {
                return false;
            }

            try
            {
                var json = System.Text.Json.Nodes.JsonNode.Parse(jsonString);
                var eventType = json?["message"]?["eventType"]?.GetValue<string>();
                return eventType == "ClickElement";
            }
            catch
            {
                return false;
            }
        }

        private async Task SendMessageAsync(string instanceId, DataMessage data)
        {
            // Only an Open client socket is used. A missing or closed instance drops the message
            // silently.
            var socket = GetSocketForInstance(instanceId);

            if (socket != null)
            {
                try
                {
                    if (_logger.IsEnabled(LogLevel.Trace))
                    {
                        _logger.LogTrace("{InstanceId}: Send to pipe: [{PipeData}] ", instanceId, data.PipeData);
                    }
                    // The text is sent as one complete UTF-8 text frame. Send failures are
                    // swallowed, so a client in the middle of disconnecting does not abort the
                    // calling flow.
                    await socket.SendAsync(
                        Encoding.UTF8.GetBytes(data.PipeData.ToString()),
                        WebSocketMessageType.Text,
                        true,
                        CancellationToken.None);
                }
                catch
                {
                    // Client wait disconnect
                }
            }
        }

        private WebSocket? GetSocketForInstance(string instanceId)
        {
            if (_clients.TryGetValue(instanceId, out var socket))
            {
                if (socket.State == WebSocketState.Open)
                {
                    return socket;
                }
            }

            return null;
        }

        private async Task SendMessageAllInstanceAsync(DataMessage data)
        {
            var instanceIds = _router.GetInstanceIds();

            foreach (var instanceId in instanceIds)
            {
                await SendMessageAsync(instanceId, data);
            }
        }

        private SemaphoreSlim GetInstanceSemaphore(string instanceId)
        {
            // The factory can run more than once under contention, but every caller receives the
            // single stored semaphore for the id.
            return _instanceSemaphores.GetOrAdd(instanceId, _ => new SemaphoreSlim(1, 1));
        }

        private static bool CheckAllTabFunc(string jsonString)
        {
            try
            {
                var json = System.Text.Json.Nodes.JsonNode.Parse(jsonString);
                // With "null" JSON the nullable result is null, so the comparison is false. Parse
                // errors also give false.
                var tabId = json?["tabId"].GetValueOrDefault<int>();
                return tabId == 0;
            }
            catch
            {
                return false;
            }
        }

        private async Task SendTrackedMessageToExtensionAsync(string socketId, string jsonString)
        {
            var function = EventCatchWatcher.GetEventCatchFunction(jsonString);
            // The expected reply is queued before sending, so a fast reply from the extension is
            // already matched when it arrives.
            RegisterExpectedEventCatchResponse(socketId, function);

            try
            {
                await _webSocketServer.SendDataToExtensionAsync(socketId, jsonString);
            }
            catch
            {
                if (function != EventCatchFunction.None &&
                    _pendingEventCatchResponses.TryGetValue(socketId, out var queue))
                {
                    // On failure one entry is taken from the front of the socket's queue, and the
                    // exception is rethrown so callers can count or handle it.
                    queue.TryDequeue(out _);
                }

                throw;
            }
        }

        private void RegisterExpectedEventCatchResponse(string socketId, EventCatchFunction function)
        {
            // Messages without an event-catch function are not tracked, so replies to them are
            // routed normally.
            if (function == EventCatchFunction.None)
            {
                return;
            }

            _pendingEventCatchResponses
                .GetOrAdd(socketId, _ => new ConcurrentQueue<EventCatchFunction>())
                .Enqueue(function);
        }

        private bool TryTakeExpectedEventCatchResponse(string socketId, out EventCatchFunction function)
        {
            function = EventCatchFunction.None;

            // Returns false when the socket has no queue or its queue is empty, leaving function
            // as None.
            return _pendingEventCatchResponses.TryGetValue(socketId, out var queue) &&
                queue.TryDequeue(out function);
        }

        private static bool IsCheckVersionFunction(string? source)
        {
            // An ordinal substring test on the exact text "function":"checkVersion", so a space
            // after the colon does not match. Null gives false.
            return source?.Contains("\"function\":\"checkVersion\"", StringComparison.Ordinal) == true;
        }

        #endregion
    }
}
