namespace Robot.Core
{
    using System;
    using System.Threading.Tasks;
    using Robot.Core.EventArgs;
    using Robot.Core.Impl.SerializationTypes;

    /// <summary>
    /// A robot that runs project scripts for the Runner or the Agent.
    /// </summary>
    public interface IRobotExtended
    {
        event EventHandler Started;

        event EventHandler Stopped;

        event EventHandler Finished;

        event EventHandler<LogRobotEventArgs> ConnectionLog;

        event EventHandler<string> OutputDataReceived;

        event EventHandler<string> ErrorDataReceived;

        bool IsBusy { get; }

        bool HaveLocalLicense { get; }

        Version MasterVersion { get; set; }

        RobotStartedBy RobotStartedBy { get; set; }

        Task StartAsync(string pathToFile, string entryPoint, string parameters, bool isDetailLog = true, bool compressedFile = true, RobotStartedBy robotStartedBy = RobotStartedBy.Agent);

        Task StopAsync(bool withEvent = true);

        void SetCompetitiveLicense(string licString);

        void SetMasterVersion(Version version);
    }

    /// <summary>
    /// A robot that the Agent starts with <see cref="StartRobotOptions"/>.
    /// </summary>
    public interface IRobotExtendAgentX : IRobotExtended
    {
        Task StartAsync(StartRobotOptions startRobotOptions);
    }
}
