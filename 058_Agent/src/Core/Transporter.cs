namespace Agent.Core
{
    using System.Threading;

    using Agent.Interactions;
    using Agent.Logging;
    using Agent.Properties;

    using System.Reactive.Linq;

    using Microsoft.AspNetCore.SignalR;
    using Microsoft.AspNetCore.SignalR.Client;

    using Newtonsoft.Json;

    using ReactiveUI;

    using Robot.Core;
    using Robot.Core.EventArgs;
    using Robot.Core.Impl.SerializationTypes;

    /// <summary>
    /// The agent's link to Master: it connects through <see cref="AgentConnectionFactory"/>, runs the
    /// robots Master sends through 038's <see cref="RobotCoreExecutor"/>, reports their start, end and
    /// log back, and answers Master's requests (<see cref="RequestKind"/>).
    /// </summary>
    public sealed class Transporter : ReactiveObject
    {
        private const string EndParamsPrefix = "------End_params ";
        private static readonly NLog.Logger RobotLogger = NLog.LogManager.GetLogger("RobotLogger");

        private readonly AgentConnectionFactory _connectionFactory;
        private readonly RobotCoreExecutor _robot = new();
        private HubConnection _connection;
        private HubConnectionState _connectionStatus = HubConnectionState.Disconnected;
        private bool _isRobotRunning;
        private string _endParameters;
        private string _errorLine;

        public Transporter(AgentConnectionFactory connectionFactory)
        {
            _connectionFactory = connectionFactory ?? throw new ArgumentNullException(nameof(connectionFactory));

            _robot.RobotStartedBy = RobotStartedBy.Agent;
            _robot.Finished += (_, _) =>
            {
                IsRobotRunning = false;
                AgentLogger.Info(Resources.Transporter_RobotOnFinish_Message);
                Send("RobotFinished", _endParameters);
            };
            _robot.Stopped += (_, _) =>
            {
                IsRobotRunning = false;
                AgentLogger.Info(Resources.Transporter_RobotOnStop_Message);
                Send("RobotStopped");
            };
            _robot.OutputDataReceived += OnRobotOutput;
            _robot.ErrorDataReceived += (_, line) =>
            {
                _errorLine ??= line;
                RobotLogger.Error(line);
            };
            _robot.ConnectionLog += OnRobotLog;
        }

        /// <summary>Raised when an established link to Master is lost or closed.</summary>
        public event EventHandler Disconnected;

        public HubConnectionState ConnectionStatus
        {
            get => _connectionStatus;
            private set => this.RaiseAndSetIfChanged(ref _connectionStatus, value);
        }

        public bool IsRobotRunning
        {
            get => _isRobotRunning;
            private set => this.RaiseAndSetIfChanged(ref _isRobotRunning, value);
        }

        /// <summary>
        /// Connects with the URL and id last given to the factory. A failed attempt is logged and shown
        /// through <see cref="MessageInteractions.ConnectionError"/>; a cancelled one only ends.
        /// </summary>
        public async Task ConnectMasterAsync(CancellationToken cancellationToken)
        {
            await DisconnectMasterAsync();

            HubConnection connection;
            try
            {
                connection = _connectionFactory.CreateConnection();
            }
            catch (Exception e)
            {
                await ReportConnectionErrorAsync(e);
                return;
            }

            connection.On<int, string, string>("Request", OnRequestAsync);
            connection.On("StopRobot", () => _robot.IsBusy ? _robot.StopAsync() : Task.CompletedTask);
            connection.Reconnecting += _ => SetStatusAsync(HubConnectionState.Reconnecting);
            connection.Reconnected += _ => SetStatusAsync(HubConnectionState.Connected);
            connection.Closed += _ =>
            {
                // A link the agent closed itself (DisconnectMasterAsync) is no longer current and
                // raises nothing, so auto-connect does not undo a disconnect.
                if (Interlocked.CompareExchange(ref _connection, null, connection) == connection)
                {
                    ConnectionStatus = HubConnectionState.Disconnected;
                    Disconnected?.Invoke(this, EventArgs.Empty);
                }

                return Task.CompletedTask;
            };

            ConnectionStatus = HubConnectionState.Connecting;
            try
            {
                await connection.StartAsync(cancellationToken);
                _connection = connection;
                ConnectionStatus = HubConnectionState.Connected;
                AgentLogger.Info("Connected to Master");
            }
            catch (Exception e)
            {
                ConnectionStatus = HubConnectionState.Disconnected;
                await connection.DisposeAsync();
                if (!cancellationToken.IsCancellationRequested)
                {
                    await ReportConnectionErrorAsync(e);
                }
            }
        }

        public async Task DisconnectMasterAsync()
        {
            var connection = Interlocked.Exchange(ref _connection, null);
            if (connection is null)
            {
                return;
            }

            await connection.DisposeAsync();
            ConnectionStatus = HubConnectionState.Disconnected;
        }

        /// <summary>
        /// Master's requests: start a robot with new parameters, hand over a competitive licence, ask
        /// whether the agent can take the next queued task. The answer goes back to Master as the result.
        /// </summary>
        private Task<string> OnRequestAsync(int kind, string data)
        {
            switch ((RequestKind)kind)
            {
                case RequestKind.NewRobotParams:
                    if (_robot.IsBusy)
                    {
                        return Task.FromResult(bool.FalseString);
                    }

                    var request = JsonConvert.DeserializeObject<StartRobotRequest>(data);
                    _ = RunRobotAsync(request);
                    return Task.FromResult(bool.TrueString);

                case RequestKind.CompetitiveLicense:
                    _robot.SetCompetitiveLicense(data);
                    return Task.FromResult(_robot.HaveLocalLicense.ToString());

                case RequestKind.Queue:
                    return Task.FromResult((!_robot.IsBusy).ToString());

                default:
                    throw new HubException($"Unknown request kind {kind}.");
            }
        }

        private async Task RunRobotAsync(StartRobotRequest request)
        {
            _endParameters = null;
            _errorLine = null;
            // Reported before 038 schedules the run: its Started event comes after, so a short robot's
            // finish (and log) could reach Master first.
            IsRobotRunning = true;
            Send("RobotStarted");
            try
            {
                await _robot.StartAsync(request.Project, request.EntryPoint, request.Parameters, request.IsDetailLog, compressedFile: true, RobotStartedBy.Agent);

                // 038 reports a script's exception as an error line and returns normally, with neither
                // finish nor stop: the run failed.
                if (_errorLine != null && IsRobotRunning)
                {
                    IsRobotRunning = false;
                    Send("RobotFailed", _errorLine);
                }
            }
            catch (Exception e)
            {
                IsRobotRunning = false;
                AgentLogger.Error(Resources.Transporter_RobotException_Message);
                AgentLogger.Error(e);
                Send("RobotFailed", e.Message);
            }
        }

        private void OnRobotOutput(object sender, string line)
        {
            // The robot's last line carries its final variables (038's RobotCoreExecutor).
            if (line?.StartsWith(EndParamsPrefix, StringComparison.Ordinal) == true)
            {
                _endParameters = line.Substring(EndParamsPrefix.Length);
            }

            RobotLogger.Info(line);
        }

        private void OnRobotLog(object sender, LogRobotEventArgs e)
        {
            RobotLogger.Log(NLog.LogLevel.FromString(string.IsNullOrEmpty(e.Level) ? "Info" : e.Level), e.Message);
            Send("RobotLog", e.DateTime, e.Level, e.Message);
        }

        private void Send(string method, params object[] args)
        {
            if (_connection is { State: HubConnectionState.Connected } connection)
            {
                _ = connection.SendCoreAsync(method, args);
            }
        }

        private Task SetStatusAsync(HubConnectionState status)
        {
            ConnectionStatus = status;
            return Task.CompletedTask;
        }

        private static async Task ReportConnectionErrorAsync(Exception e)
        {
            AgentLogger.Error(e);
            await MessageInteractions.ConnectionError.Handle($"{Resources.MainWindowViewModel_AutoConnect_Exception} {e.Message}");
        }

        /// <summary>What Master sends with <see cref="RequestKind.NewRobotParams"/>.</summary>
        private sealed class StartRobotRequest
        {
            /// <summary>The project archive, Base64.</summary>
            public string Project { get; set; }

            public string EntryPoint { get; set; }

            /// <summary>JSON object keyed by script parameter name.</summary>
            public string Parameters { get; set; }

            public bool IsDetailLog { get; set; } = true;
        }
    }
}
