/*
 * Maps the "connect" verb's command-line options onto IConnectionSettings so they can be used
 * wherever connection settings are expected. The parser fills the nullable option properties.
 * Reads through the interface turn a null value into the option's default. StopRobotOnRDPException
 * has no command-line option and is forwarded to an inner settings object. That object comes from
 * the constructor or SetInnerSettings and defaults to a new UserSettings.
 */
namespace Agent.CommandLine {
    using global::CommandLine;
    using Agent.Properties;
    using Agent.Rdp;
    using Agent.Settings;
    using System;

    /// <summary>
    /// Class that contains the connect command options.
    /// </summary>
    [Verb("connect", HelpText = nameof(CliResources.ConnectOptions), ResourceType = typeof(CliResources))]
    public class ConnectOptions : IConnectionSettings {
        private const bool DefaultAutoConnectValue = true;
        private const bool DefaultLegacySessionAuthValue = true;

        /// <summary>
        /// Used only for StopRobotOnRDPException. It is never null, because both the constructor
        /// and SetInnerSettings throw ArgumentNullException on null.
        /// </summary>
        private IConnectionSettings _innerSettings;

        [ Option( 'u', "url", Required= true, HelpText = nameof(CliResources.ConnectOptions_ConnectionUrl), ResourceType = typeof(CliResources))]
        public string ConnectionUrl { get; set; }

        [Option('a', "agent", Required = true, HelpText = nameof(CliResources.ConnectOptions_AgentUid), ResourceType = typeof(CliResources))]
        public string AgentUid { get; set; }

        [Option('c', "autoconnect", Required = false, Default = DefaultAutoConnectValue, HelpText = nameof(CliResources.ConnectOptions_AutoConnect), ResourceType = typeof(CliResources))]
        public Boolean? AutoConnect { get; set; }
        
        [Option('l', "legacy-session-auth", Required = false, Default = DefaultLegacySessionAuthValue, HelpText = nameof(CliResources.ConnectOptions_LegacySessionAuth), ResourceType = typeof(CliResources))]
        public Boolean? LegacySessionAuth { get; set; }

        /// <summary>
        /// Through the interface, a null AutoConnect reads as true (e.g. an unset flag gives true),
        /// and an assigned value is stored as non-null.
        /// </summary>
        bool IConnectionSettings.AutoConnect { get => this.AutoConnect ?? DefaultAutoConnectValue; set => this.AutoConnect = value; }
        bool IConnectionSettings.LegacySessionAuth { get => this.LegacySessionAuth ?? DefaultLegacySessionAuthValue; set => this.LegacySessionAuth = value; }
        /// <summary>
        /// Reads and writes go straight to the inner settings, so swapping them with
        /// SetInnerSettings changes the value seen here.
        /// </summary>
        bool IConnectionSettings.StopRobotOnRDPException { get => this._innerSettings.StopRobotOnRDPException; set => this._innerSettings.StopRobotOnRDPException= value;}

        public ConnectOptions() : this(new UserSettings()) { }

        public ConnectOptions(IConnectionSettings settings) {
            this._innerSettings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        /// <summary>
        /// Holds free RDP specific options.
        /// </summary>
		public WFreerdpConnectionOptions Options { get; set; }

        public void SetInnerSettings(IConnectionSettings settings) {
            this._innerSettings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        [Option('s', "skip-rdp", Required = false, Default = false, HelpText = nameof(CliResources.SkipRDPLaunch),
                    ResourceType = typeof(CliResources))]
        public bool? SkipLaunchRDP { get; set; }
        /// <summary>
        /// A null SkipLaunchRDP reads as false, the same as the option's declared default.
        /// </summary>
        bool IConnectionSettings.SkipLaunchRDP { get => this.SkipLaunchRDP ?? false; set => this.SkipLaunchRDP = value; }

        /// <summary>
        /// Has no Option attribute, so no command-line flag sets it.
        /// </summary>
        public bool ShowWindow { get; set; }
	}
}
