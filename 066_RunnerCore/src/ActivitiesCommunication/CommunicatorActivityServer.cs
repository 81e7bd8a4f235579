namespace Runner.ActivitiesCommunication
{
    /// <summary>
    /// A message between a running robot's interactive activity (MessageBox, InputBox) and the Runner's chat.
    /// </summary>
    public class CommunicatorMessage
    {
        /// <summary>The default answer: the user pressed the button / gave no text.</summary>
        public static CommunicatorMessage DefaultMessage => new() { TypeMessage = "Default" };

        public string TypeMessage { get; set; }
        public string? Title { get; set; }
        public string? Text { get; set; }
        public int Timeout { get; set; }
        public bool IsSelectFile { get; set; }
    }

    /// <summary>
    /// The bridge for the current robot run: the robot side posts a question and waits for the answer;
    /// the Runner side shows the question in the chat and sends the answer back.
    /// </summary>
    public class CommunicatorActivityServer
    {
        private readonly object _sync = new();
        private TaskCompletionSource<CommunicatorMessage>? _pending;
        private CancellationTokenSource? _defaultTimer;

        public CommunicatorActivityServer(Guid contactTaskGuid, Guid contactSourceGuid, Guid launchId)
        {
            ContactTaskGuid = contactTaskGuid;
            ContactSourceGuid = contactSourceGuid;
            LaunchId = launchId;
        }

        public Guid ContactTaskGuid { get; }
        public Guid ContactSourceGuid { get; }
        public Guid LaunchId { get; set; }
        public bool RobotStopped { get; private set; }

        /// <summary>A robot activity asked something.</summary>
        public event EventHandler<CommunicatorMessage>? ReceivedMessage;
        /// <summary>The question was answered.</summary>
        public event EventHandler<CommunicatorMessage>? AnswerMessage;
        /// <summary>The robot stopped (true) or failed (false) while a question was open.</summary>
        public event EventHandler<bool>? RobotStopOrException;

        /// <summary>
        /// Robot side: posts the question and waits for the answer (or the robot's stop).
        /// </summary>
        public Task<CommunicatorMessage> AskAsync(CommunicatorMessage question)
        {
            TaskCompletionSource<CommunicatorMessage> pending;
            lock (_sync)
            {
                _pending = pending = new TaskCompletionSource<CommunicatorMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
            }
            ReceivedMessage?.Invoke(this, question);
            return pending.Task;
        }

        /// <summary>
        /// Runner side: answers the open question.
        /// </summary>
        public void Send(CommunicatorMessage answer)
        {
            TaskCompletionSource<CommunicatorMessage>? pending;
            lock (_sync)
            {
                pending = _pending;
                _pending = null;
                _defaultTimer?.Cancel();
            }
            if (pending == null)
                return;
            AnswerMessage?.Invoke(this, answer);
            pending.TrySetResult(answer);
        }

        /// <summary>
        /// Sends the default answer when the question is still open after the timeout (seconds), then calls onTimeout.
        /// </summary>
        public void SendDefaultMessage(int timeout, Func<Task>? onTimeout)
        {
            CancellationTokenSource timer;
            lock (_sync)
            {
                _defaultTimer?.Cancel();
                _defaultTimer = timer = new CancellationTokenSource();
            }
            _ = Task.Run(async () =>
            {
                try { await Task.Delay(TimeSpan.FromSeconds(timeout), timer.Token); }
                catch (OperationCanceledException) { return; }
                bool open;
                lock (_sync) open = _pending != null;
                if (!open) return;
                Send(CommunicatorMessage.DefaultMessage);
                if (onTimeout != null) await onTimeout();
            });
        }

        /// <summary>
        /// The robot ended: an open question is dropped and reported.
        /// </summary>
        public void StopRobot(bool isRobotStop)
        {
            RobotStopped = true;
            TaskCompletionSource<CommunicatorMessage>? pending;
            lock (_sync)
            {
                pending = _pending;
                _pending = null;
                _defaultTimer?.Cancel();
            }
            if (pending == null)
                return;
            RobotStopOrException?.Invoke(this, isRobotStop);
            pending.TrySetCanceled();
        }
    }

    /// <summary>
    /// Holds the server of the current robot run, where the interactive activities find it.
    /// </summary>
    public static class CommunicatorActivityServerFactory
    {
        private static CommunicatorActivityServer? _server;

        public static CommunicatorActivityServer? GetServer() => _server;

        public static void SetServer(CommunicatorActivityServer? server) => _server = server;
    }
}
