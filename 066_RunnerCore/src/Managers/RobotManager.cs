using Robot.Core;
using Robot.Core.EventArgs;
using Runner.ActivitiesCommunication;
using Runner.Core.Arguments;
using Runner.Core.Contacts.Paths;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.Models.Messages.MessagesManagement.MessagesQueue;
using Runner.Core.RobotLaunch;
using Runner.Core.Services;
using Runner.Core.ViewModels.Contacts.Tasks;
using Runner.Logging;

namespace Runner.Core.Managers
{
    /// <summary>
    /// Runs one task contact's robot at a time: launch record, statuses, log lines into the chat.
    /// </summary>
    public class RobotManager
    {
        private readonly IRobotLaunchService _launchService;
        private readonly MessagesManager _messagesManager;
        private RobotMessagesQueue? _logsQueue;
        private CommunicatorActivityServer? _server;
        private bool _stopRequested;

        public RobotManager(IRobotLaunchService launchService, MessagesManager messagesManager)
        {
            _launchService = launchService;
            _messagesManager = messagesManager;
        }

        public IRobotExtended? Robot { get; private set; }

        public TaskContactViewModel? TaskContactViewModel { get; private set; }

        public async Task StartRobot(TaskContactViewModel taskContactViewModel, StartRobotEventArgs args, IRobotExtended robot,
            CommunicatorActivityServer communicationServer, bool taskWithAdditionalActionMade)
        {
            Robot = robot;
            TaskContactViewModel = taskContactViewModel;
            _server = communicationServer;
            _stopRequested = false;
            var contact = taskContactViewModel.Contact;
            var launchesFolder = ((TaskContactPaths)contact.Paths).LaunchesFolder;
            var name = taskContactViewModel.DisplayName;

            var launch = _launchService.Start(_launchService.CreateLaunch(), launchesFolder);
            contact.Launches.Add(launch);
            contact.LastLaunchDateTime = launch.Start;
            if (communicationServer != null) communicationServer.LaunchId = launch.Guid;
            contact.SetRunningStatus();
            await _messagesManager.MakeAndSendMessageOnStartRobot(name, launch.Guid);

            _logsQueue = new RobotMessagesQueue(launch.Guid, _messagesManager, name);
            _logsQueue.StartDequeueMessages();
            Exception? failure = null;
            void OnLog(object? s, LogRobotEventArgs e) => _logsQueue?.Enqueue(e.Message);
            // The robot reports a script's exception here and then returns normally: the run failed.
            void OnError(object? s, string line)
            {
                _logsQueue?.Enqueue(line);
                failure ??= new Exception(line);
            }
            robot.ConnectionLog += OnLog;
            robot.ErrorDataReceived += OnError;
            try
            {
                var entryPoint = EntryPointExtractor.ExtractEntryPoint(args.PathToFile, args.IsZipped, args.RobotStartedBy);
                await robot.StartAsync(args.PathToFile, entryPoint, args.Parameters, contact.WriteRobotStepsToHistory, args.IsZipped, args.RobotStartedBy);
            }
            catch (Exception e)
            {
                failure = e;
                RunnerLogger.Error(e.Message);
            }
            finally
            {
                robot.ConnectionLog -= OnLog;
                robot.ErrorDataReceived -= OnError;
                communicationServer?.StopRobot(_stopRequested);
                await WaitForEmptyLogsQueue();
            }

            if (_stopRequested)
            {
                _launchService.ForceStop(launch, launchesFolder);
                contact.SetCanceledStatus();
                await _messagesManager.MakeAndSendMessageOnStopRobot(name, launch.Guid);
            }
            else if (failure != null)
            {
                _launchService.StopWithFailure(launch, launchesFolder);
                contact.SetFailedStatus();
                await _messagesManager.MakeAndSendRobotExecutionExceptionMessage(
                    Builders.ChatMessageBuilder.RobotException(name), failure.Message, failure.StackTrace, launch.Guid);
            }
            else
            {
                _launchService.StopWithComplete(launch, launchesFolder);
                contact.SetCompleteStatus();
                await _messagesManager.MakeAndSendMessageOnFinishRobot(name, launch.Guid);
            }
            taskContactViewModel.LoadingLaunches();
        }

        public async Task StopRobotAsync()
        {
            if (Robot == null || !Robot.IsBusy)
                return;
            _stopRequested = true;
            TaskContactViewModel?.Contact.SetStatus(Statuses.TaskStatus.StopRequestWaiting);
            await Robot.StopAsync(true);
        }

        /// <summary>
        /// Waits until every queued log line of the last run has reached the chat.
        /// </summary>
        public async Task WaitForEmptyLogsQueue()
        {
            if (_logsQueue != null)
                await _logsQueue.FinishDequeueMessages();
        }
    }
}
