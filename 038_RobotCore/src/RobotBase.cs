namespace Robot.Core
{
    using System;
    using System.Threading.Tasks;
    using Robot.Core.EventArgs;
    using Robot.Core.Impl.SerializationTypes;

    /// <summary>
    /// Events and the start sequence shared by robots; the run itself is StartCoreAsync.
    /// </summary>
    public abstract class RobotBase : IRobotExtended
    {
        public event EventHandler Started;

        public event EventHandler Stopped;

        public event EventHandler Finished;

        public event EventHandler<LogRobotEventArgs> ConnectionLog;

        /// <summary> Lines of the robot's output: its messages and the final variables ("------End_params {json}"). </summary>
        public event EventHandler<string> OutputDataReceived;

        public event EventHandler<string> ErrorDataReceived;

        public abstract bool IsBusy { get; }

        public abstract bool HaveLocalLicense { get; }

        public abstract Version MasterVersion { get; set; }

        public abstract RobotStartedBy RobotStartedBy { get; set; }

        /// <param name="pathToFile">The project (.pixproj or zip) or, for the Agent, the archive as Base64 text.</param>
        /// <param name="entryPoint">The main script of the project.</param>
        /// <param name="parameters">JSON object of script parameter values, or empty.</param>
        public Task StartAsync(
            string pathToFile,
            string entryPoint,
            string parameters,
            bool isDetailLog = true,
            bool compressedFile = true,
            RobotStartedBy robotStartedBy = RobotStartedBy.Agent)
        {
            RobotStartedBy = robotStartedBy;
            return StartCoreAsync(pathToFile, entryPoint, parameters, isDetailLog, compressedFile, robotStartedBy);
        }

        public abstract Task StopAsync(bool withEvent = true);

        public abstract void SetCompetitiveLicense(string licString);

        public abstract void SetMasterVersion(Version version);

        protected abstract Task StartCoreAsync(
            string pathToFile,
            string entryPoint,
            string parameters,
            bool isDetailLog = true,
            bool compressedFile = true,
            RobotStartedBy robotStartedBy = RobotStartedBy.Agent);

        protected void OnStartEvent(System.EventArgs e) => Started?.Invoke(this, e ?? System.EventArgs.Empty);

        protected void OnStopEvent(System.EventArgs e) => Stopped?.Invoke(this, e ?? System.EventArgs.Empty);

        protected void OnFinishEvent(System.EventArgs e) => Finished?.Invoke(this, e ?? System.EventArgs.Empty);

        protected void OnConnectionLogEvent(LogRobotEventArgs e) => ConnectionLog?.Invoke(this, e);

        protected void LogOutputData(string data) => OutputDataReceived?.Invoke(this, data);

        protected void LogErrorData(string data) => ErrorDataReceived?.Invoke(this, data);
    }
}
