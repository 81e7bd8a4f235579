/*
 * Connection settings implemented by UserSettings and by ConnectOptions. ConnectOptions fills most
 * of them from the command line and forwards StopRobotOnRDPException to a UserSettings-like
 * instance.
 */
namespace Agent {
    using Agent.Rdp;

    /// <summary>
    /// Interface that holds connection settings.
    /// </summary>
    public interface IConnectionSettings {
		string ConnectionUrl { get; set; }
		string AgentUid { get; set; }
		bool AutoConnect { get; set; }
		bool LegacySessionAuth { get; set; }
		bool StopRobotOnRDPException { get; set; }
		bool SkipLaunchRDP { get; set; }
		WFreerdpConnectionOptions Options { get; set; }
        bool ShowWindow { get; set; }
    }
}
