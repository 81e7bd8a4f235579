/*
 * Keeps this agent host connected to the master hub, answers its heartbeat, start and stop
 * requests, and hands running agents to the process monitor. ExecuteAsync subscribes the handlers,
 * starts the connection, sends version and client info, registers agents that are already running,
 * then waits until the host stops. Any other startup failure closes the connection and exits the
 * process with code 1. Each hub request runs as a task that is not awaited, and per-agent
 * dictionaries drop a start or stop for an id while one is already running. When the reconnect
 * feature flag is on, a lost connection is replaced by a new one from the factory, so _connection
 * changes at runtime.
 */
using BR.Agent.Forms.Version;
using BR.Agent.Host.Utils;
using Agent.Hosting.Processes;
using VALVINOR.Master;
using CodeContractor.FeatureManagement;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using EVVIVIO.FeatureFlags;
using EVVIVIO.RPA.Contracts.Logon;
using EVVIVIO.RPA.Contracts.SignalR.Model;
using ObsaNex.Helpers;
using ObsaNex.MasterConnection;
using ObsaNex.MasterConnection.Credentials;
using ObsaNex.MasterConnection.HostHub;
using ObsaNex.Uris;
using System.Collections.Concurrent;
using System.Diagnostics;

namespace Agent.Hosting
{
    /// <summary>
    /// Handles connection to hub and handling of incomming callbacks.
    /// </summary>
    public sealed class AgentHostBackgroundService : BackgroundService
    {
        private readonly IAgentService _agentService;
        private readonly IHostHubConnectionFactory _hostHubConnectionFactory;
        /// <summary>
        /// Not readonly because ReConnectToHubAsync swaps in a new connection from the factory.
        /// Handlers and the start and stop paths always read the current instance.
        /// </summary>
        private IHostHubConnection _connection;
        private readonly IAgentProcessMonitor _agentProcessMonitor;
        private readonly ILogger<AgentHostBackgroundService> _logger;
        private bool _disposed;

        /// <summary>
        /// Used as a set of agent ids whose start is in progress, and every value is _emptyObject.
        /// The arguments are concurrency level 1 and initial capacity 30. _stoppingAgents plays the
        /// same role for stops.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> _startingAgents = new ConcurrentDictionary<string, object>(1, 30);
        private readonly ConcurrentDictionary<string, object> _stoppingAgents = new ConcurrentDictionary<string, object>(1, 30);
        /// <summary>
        /// One placeholder value shared by both dictionaries, since only the keys matter.
        /// </summary>
        private readonly object _emptyObject = new object();

        /// <summary>
        /// Initializes a new instance of <see cref="AgentHostBackgroundService"/> class.
        /// </summary>
        /// <param name="agentService">Agent service</param>
        /// <param name="connection">Connection with RPA Master</param>
        /// <param name="connectionFactory">Factory for connection with RPA Master</param>
        /// <param name="agentProcessMonitor">Agent monitor service</param>
        /// <param name="logger">Logger service.</param>
        /// <exception cref="ArgumentNullException">One of arguments is <see langword="null" />.</exception>
        public AgentHostBackgroundService(
            IAgentService agentService,
            IHostHubConnection connection,
            IHostHubConnectionFactory connectionFactory,
            IAgentProcessMonitor agentProcessMonitor,
            ILogger<AgentHostBackgroundService> logger)
        {
            _agentService = agentService ?? throw new ArgumentNullException(nameof(agentService));
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
            _hostHubConnectionFactory = connectionFactory ?? throw new ArgumentNullException(nameof(connectionFactory));
            _agentProcessMonitor = agentProcessMonitor ?? throw new ArgumentNullException(nameof(agentProcessMonitor));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));

            // The reconnect handler is attached only when this flag is enabled. Otherwise nothing
            // here reacts to a lost connection.
            if (RpaFeatureManager.Default.IsEnabled(Features.Agent_ReconnectAndReauthenticateOnConnectionLost))
            {
                _connection.Disconnected += DisconnectedFromMaster;
            }           
        }

        /// <summary>
        /// Gets or sets timeout for agent progress start.
        /// </summary>
        public TimeSpan AgentStartTimeout { get; set; } = TimeSpan.FromMinutes(10);

        /// <summary>Diposes resources.</summary>
        public override void Dispose()
        {
            // Makes a second Dispose a no-op, so handlers are unsubscribed and the base disposed
            // only once.
            if (_disposed)
            {
                return;
            }

            SubscribeToHubEvents(subscribe: false);
            base.Dispose();
            _disposed = true;
        }

        /// <inheritdoc />
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            bool mustExit = false;

            try
            {
                // Handlers are attached before StartAsync so that hub events arriving right after
                // the connection opens are not missed.
                SubscribeToHubEvents(subscribe: true);
                await _connection.StartAsync(stoppingToken).ConfigureAwait(false);
                // Passes CancellationToken.None, so stopping the host cannot cancel this call.
                await _connection.SendVersionAsync(CancellationToken.None);
                await _connection.SendClientInfo(MachineInfo.CreateClientInfo(), stoppingToken).ConfigureAwait(false);

                _logger.LogInformation("Agent host started.");

                // Agents already running when the host starts are handed to the monitor here.
                IAgent[] agents = await _agentService.GetAgentsAsync(stoppingToken).ConfigureAwait(false);
                _agentProcessMonitor.AddAgentsForMonitoring(agents);

                // Keeps the service alive until stoppingToken is cancelled. That cancellation
                // lands in the OperationCanceledException catch below as a normal stop.
                await Task.Delay(Timeout.InfiniteTimeSpan, stoppingToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Normal cancellation — service is stopping.
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Host service failed to start: {Message}", ex.Message);
                mustExit = true;
            }
            finally
            {
                try
                {
                    // Uses CancellationToken.None because stoppingToken may already be cancelled
                    // at this point. Stop and dispose failures are only logged, so unsubscribing
                    // and the exit check still run.
                    await _connection.StopAsync(CancellationToken.None).ConfigureAwait(false);
                    await _connection.DisposeAsync().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex, "Failed to stop hub connection: {Message}", ex.Message);
                }

                SubscribeToHubEvents(subscribe: false);

                if (mustExit)
                {
                    // Only a startup or runtime failure other than cancellation ends the whole
                    // process, with exit code 1.
                    Environment.Exit(exitCode: 1);
                }
            }
        }

        /// <summary>
        /// Returns true only when the agent was started and added to monitoring. It returns false
        /// when the connection is not Connected, when a start for the same id is already running,
        /// or on any failure. Failures after the duplicate check also notify the master. The whole
        /// attempt is bounded by AgentStartTimeout, 10 minutes by default.
        /// </summary>
        internal async Task<bool> StartAgentAsync(string agentId)
        {
            using var cancellationTokenSource = new CancellationTokenSource(AgentStartTimeout);

            // When the connection is not Connected, the method returns false without notifying the
            // master.
            if (_connection?.State == HubConnectionState.Connected)
            {
                // TryAdd fails if the id is already present, and the method returns before the
                // try. The finally therefore does not remove the id that the other in-progress
                // start owns, and no failure is reported.
                if (!_startingAgents.TryAdd(agentId, _emptyObject))
                {
                    _logger.LogWarning("Agent {AgentId} is already being started. Command will be ignored.", agentId);
                    return false;
                }

                bool failed = false;

                try
                {
                    var agentInfo = await _connection.GetAgentInfoAsync(agentId, cancellationTokenSource.Token).ConfigureAwait(false);
                    // Both checks are needed: the agent info must echo this id and carry a
                    // non-blank login, and the server URI must be absolute and the id non-blank.
                    if (!IsValid(agentInfo, agentId) || !IsValid(_connection.ServerUri, agentId))
                    {
                        failed = true;
                        return false;
                    }
                    var agentCredentials = new AgentCredentials(_connection.ServerUri, agentId);
                    var userName = UserName.Parse(agentInfo.Login);
                    // The login parsed as a UserName is combined with the password into the
                    // credentials the agent service uses to start the agent.
                    var userCredentials = new UserCredentials(ref userName, agentInfo.Password);
                    var runningAgent = await _agentService.StartAgentAsync(agentCredentials, userCredentials, cancellationTokenSource.Token).ConfigureAwait(false);
                    _agentProcessMonitor.AddAgentsForMonitoring(new[] { runningAgent });
                    _logger.LogInformation("Agent {AgentId} started.", agentId);
                }
                catch (OperationCanceledException ex) when (cancellationTokenSource.IsCancellationRequested)
                {
                    // The when filter catches only cancellations caused by the AgentStartTimeout
                    // source. Any other OperationCanceledException falls through to the general
                    // catch below.
                    _logger.LogWarning(ex, "Timed out when starting agent {AgentId}.", agentId);
                    failed = true;
                    return false;
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex, "Failed to start agent {AgentId}: {Message}", agentId, ex.Message);
                    failed = true;
                    return false;
                }
                finally
                {
                    // Removing the id in finally lets a later start for this agent proceed after
                    // either success or failure.
                    _startingAgents.TryRemove(agentId, out _);

                    if (failed)
                    {
                        try
                        {
                            // Uses CancellationToken.None so the master is told even after a
                            // timeout. A failed notification is only logged.
                            await _connection.NotifyStartAgentFailedAsync(agentId, CancellationToken.None);
                        }
                        catch (Exception ex)
                        {
                            _logger.LogWarning(ex, "Failed to notify about failure {AgentId}: {Message}", agentId, ex.Message);
                        }
                    }
                }

                // Reached only on success, because every failure path returns inside the try.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the running agent whose user name matches the master's login for this id and asks
        /// the monitor to shut it down. Returns false when a stop is already in progress or no
        /// agent matches. Other exceptions reach the caller after the id is released.
        /// </summary>
        internal async Task<bool> StopAgentAsync(string agentId, CancellationToken cancellationToken)
        {
            if (!_stoppingAgents.TryAdd(agentId, _emptyObject))
            {
                _logger.LogWarning("Agent {AgentId} is already being stopping. Command will be ignored.", agentId);
                return false;
            }

            try
            {
                // The using disposes the found agent once the monitor has finished shutting it
                // down.
                using var agent = await FindAgentByIdAsync(agentId, cancellationToken).ConfigureAwait(false);
                if (agent == null)
                {
                    _logger.LogError("Agent {AgentId} is not running", agentId);
                    return false;
                }

                await _agentProcessMonitor.ShutdownAndStopMonitoringAsync(agent);
            }
            finally
            {
                _stoppingAgents.TryRemove(agentId, out _);
            }

            return true;
        }

        /// <summary>
        /// Accepts the info only when its Id equals the requested id and its Login is not null or
        /// whitespace.
        /// </summary>
        private bool IsValid(IAgentInfo agentInfo, string agentId)
        {
            if (agentInfo.Id != agentId)
            {
                _logger.LogWarning(
                    "Agent ID mismatch: expected {AgentId} but received {MismatchAgentId}.",
                    agentId,
                    agentInfo.Id);
                return false;
            }

            if (string.IsNullOrWhiteSpace(agentInfo.Login))
            {
                _logger.LogWarning("Agent {AgentId} Login cannot be empty.", agentId);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires an absolute master URI and a non-blank agent id, which AgentCredentials is
        /// built from.
        /// </summary>
        private bool IsValid(Uri? masterUri, string agentId)
        {
            if (masterUri is null || !masterUri.IsAbsoluteUri)
            {
                _logger.LogWarning("Master Url cannot be null or relative.");
                return false;
            }

            if (string.IsNullOrWhiteSpace(agentId))
            {
                _logger.LogWarning("Agent ID cannot be null or whitespace.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns null, after logging, when the master's info for this id fails validation. It
        /// returns the result of the retrying lookup otherwise.
        /// </summary>
        private async Task<IAgent?> FindAgentByIdAsync(string agentId, CancellationToken cancellationToken)
        {
            IAgentInfo agentInfo = await _connection.GetAgentInfoAsync(agentId, cancellationToken).ConfigureAwait(false);
            if (!IsValid(agentInfo, agentId))
            {
                return null;
            }

            var userName = UserName.Parse(agentInfo.Login);

            return await GetAgentSafe(userName, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Makes up to 5 attempts 350 ms apart. It returns the first agent whose UserName matches
        /// and disposes the non-matching agents it passed on the way. The caller owns the returned
        /// agent. An agent list with no match returns null without retrying. After 5 failures it
        /// throws InvalidOperationException wrapping all collected errors.
        /// </summary>
        private async Task<IAgent?> GetAgentSafe(UserName userName, CancellationToken cancellationToken)
        {
            int tries = 0;
            var exceptions = new List<Exception>();

            do
            {
                try
                {
                    var agents = await _agentService.GetAgentsAsync(cancellationToken).ConfigureAwait(false);
                    foreach (var agent in agents)
                    {
                        if (agent.UserName == userName)
                        {
                            return agent;
                        }
                        agent.Dispose();
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                    _logger.LogDebug(ex, "Error during retrieving data about session");
                    // Cancelling the token during this delay throws out of the loop instead of
                    // retrying.
                    await Task.Delay(TimeSpan.FromMilliseconds(350), cancellationToken);
                }
            } while (++tries < 5);

            var aggregateException = new AggregateException("All retry attempts failed", exceptions);
            throw new InvalidOperationException("Cannot retrieve data about sessions or agents", aggregateException);
        }

        /// <summary>
        /// Unsubscribing only affects the instance currently in _connection, so callers must
        /// unsubscribe before the field is replaced.
        /// </summary>
        private void SubscribeToHubEvents(bool subscribe)
        {
            if (subscribe)
            {
                _connection.HeartBeat += HeartBeatHandler;
                _connection.StartAgent += StartAgentHandler;
                _connection.StopAgent += StopAgentHandler;
            }
            else
            {
                _connection.HeartBeat -= HeartBeatHandler;
                _connection.StartAgent -= StartAgentHandler;
                _connection.StopAgent -= StopAgentHandler;
            }
        }

        private void StartAgentHandler(object sender, string agentId)
        {
            _logger.LogInformation("Received request to start agent {AgentId}.", agentId);
            // Runs on the thread pool so the hub callback returns at once. The task is not
            // awaited.
            _ = Task.Run(() => StartAgentAsync(agentId));
        }

        private void StopAgentHandler(object sender, string agentId)
        {
            _logger.LogInformation("Received request to stop agent {AgentId}.", agentId);
            // Passes the default token, so the stop cannot be cancelled. Exceptions from
            // StopAgentAsync are only logged.
            _ = Task.Run(async () =>
            {
                try
                {
                    await StopAgentAsync(agentId, default);
                    _logger.LogInformation("Agent {AgentId} stopped.", agentId);
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex, "Failed to stop agent {AgentId}: {Message}", agentId, ex.Message);
                }
            });
        }

        private void HeartBeatHandler(object sender, EventArgs e)
        {
            _logger.LogDebug("Received heart beat.");
            _ = Task.Run(async () =>
            {
                try
                {
                    // Replies to the master's heartbeat on the current connection, with no
                    // cancellation.
                    await _connection.HeartBeatAsync(CancellationToken.None);
                    _logger.LogDebug("Replied to heartbeat.");
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex, "Failed to reply to heartbeat: {Message}", ex.Message);
                }
            });
        }

        /// <summary>
        /// Blocks the thread that raised the event until it reconnects. Each attempt gets a
        /// 1-second token, and failures wait 30 seconds before the next try. The loop gives up
        /// after one day by the stopwatch, which is at most about 86400 / 30 = 2880 attempts, and
        /// then throws.
        /// </summary>
        private void DisconnectedFromMaster(object sender, EventArgs e)
        {
            TimeSpan expectedDelay = TimeSpan.FromDays(1);
            TimeSpan delayBetweenReconnects = TimeSpan.FromSeconds(30);
            var sw = Stopwatch.StartNew();

            _logger.LogInformation("Trying to recconect");

            do
            {
                using (var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(1)))
                {
                    try
                    {
                        // Wait rethrows failures as AggregateException, which the general catch
                        // below handles like any other error.
                        ReConnectToHubAsync(cancellationTokenSource.Token).Wait();
                        sw.Stop();
                        return;
                    }
                    catch (Exception ex)
                    {
                        _logger.LogWarning(ex, "Cannot connect to Master");
                        Task.Delay(delayBetweenReconnects).Wait();
                    }
                }
            }
            while (sw.Elapsed < expectedDelay);

            throw new OperationCanceledException("Cannot connect to Master for " + expectedDelay);
        }

        private async Task ReConnectToHubAsync(CancellationToken stoppingToken)
        {
            // Detaches from the old connection first, so disposing it cannot re-enter this
            // handler.
            _connection.Disconnected -= DisconnectedFromMaster;
            SubscribeToHubEvents(false);
            try
            {
                await _connection.StopAsync(CancellationToken.None).ConfigureAwait(false);
                await _connection.DisposeAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to stop hub connection: {Message}", ex.Message);
            }
            // Handlers are attached to the new instance only after this assignment, because
            // SubscribeToHubEvents reads _connection.
            _connection = _hostHubConnectionFactory.GetHostHubConnection();
            SubscribeToHubEvents(true);

            await _connection.StartAsync(stoppingToken).ConfigureAwait(false);
            await _connection.SendVersionAsync().ConfigureAwait(false);
            // Reattached only after start and version succeed. A failed attempt leaves the
            // half-started connection without this handler, and the next loop pass disposes it and
            // creates another.
            _connection.Disconnected += DisconnectedFromMaster;
            _logger.LogInformation("Agent host reconnected.");
        }
    }
}
