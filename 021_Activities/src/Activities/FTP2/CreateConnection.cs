/*
 * Opens an FTP connection as a workflow activity: the user supplies a host, credentials, a
 * connection name and a reconnect flag as properties, and Execute turns them into an FTPConnection
 * exposed through the Connection out argument. Execute checks the string inputs, builds the
 * connection object and calls Connect on it, in that order, so later FTP activities receive an
 * object that Connect has already been called on.
 */
using Activities.FTP2.Core;
using Activities.FTP2.Properties;
using VALVINOR;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;

namespace Activities.FTP2
{
    [LocalizableScreenName("CreateConnection_ScreenName", typeof(Resources))]
    [LocalizableDescription("CreateConnection_Description", typeof(Resources))]
    [LocalizableRepresentation("CreateConnection_Representation", typeof(Resources))]
    [LocalizablePath("Path", typeof(Resources))]
    [Image(typeof(CreateConnection), "Activities.FTP2.Icons.create_connection_icon.png")]
    [PathIndex(170, 10)]
    [PlatformCompatibility(new[] { PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux })]
    public class CreateConnection : VALVINOR.Core.Activity
    {
        #region Properties

        [LocalizableScreenName("Host_ScreenName", typeof(Resources))]
        [LocalizableDescription("Host_Description", typeof(Resources))]
        [IsRequired(true)]
        public string Host { get; set; }

        [LocalizableScreenName("Password_ScreenName", typeof(Resources))]
        [LocalizableDescription("Password_Description", typeof(Resources))]
        [IsRequired(true)]
        public string Password { get; set; }

        [LocalizableScreenName("UserName_ScreenName", typeof(Resources))]
        [LocalizableDescription("UserName_Description", typeof(Resources))]
        [IsRequired(true)]
        public string UserName { get; set; }

        [LocalizableScreenName("ConnectionName_ScreenName", typeof(Resources))]
        [LocalizableDescription("ConnectionName_Description", typeof(Resources))]
        [IsRequired(true)]
        public string ConnectionName { get; set; }

        // ShouldReconnect is a bool, so unlike the string inputs it cannot be null; Execute passes
        // it through unchecked, and it is false when never set.
        [LocalizableScreenName("ShouldReconnect_ScreenName", typeof(Resources))]
        [LocalizableDescription("ShouldReconnect_Description", typeof(Resources))]
        [IsRequired(true)]
        public bool ShouldReconnect { get; set; }
        #endregion



        #region OutArguments
        [LocalizableScreenName("Connection_ScreenName", typeof(Resources))]
        [LocalizableDescription("Connection_Description", typeof(Resources))]
        [IsOut(true, false)]
        public IFtpConnection Connection { get; set; }
        #endregion



        public override void Execute(int? optionID = default)
        {
            // The four string inputs are checked before the connection object is built, so a
            // missing value throws PropertyException and the FTPConnection constructor and Connect
            // are never reached.
            PropertyException.ThrowIfNull(Host, nameof(Host));
            PropertyException.ThrowIfNull(UserName, nameof(UserName));
            PropertyException.ThrowIfNull(Password, nameof(Password));
            PropertyException.ThrowIfNull(ConnectionName, nameof(ConnectionName));

            // Connection is assigned before Connect runs, so if Connect throws, the out property
            // still refers to the created object.
            Connection = new FTPConnection(Host, UserName, Password, ConnectionName, ShouldReconnect);
            Connection.Connect();
        }
    }
}
