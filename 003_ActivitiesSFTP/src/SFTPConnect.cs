/*
 * Opens an SFTP session and publishes the client through the Connection output for other
 * activities. Option 0 signs in with host, user name and password. Any other option value, null
 * included, takes the key-file route. Each route validates its own inputs, builds a client,
 * assigns it to Connection and connects it. If the connect throws, Connection still holds the new,
 * unconnected client.
 */
using System.IO;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using VALVINOR.Extensions;
using Renci.SshNet;

namespace Activities.SFTP
{
    [LocalizableScreenName("SFTPConnect_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("SFTPConnect_Option1_Description", typeof(Properties.Resources))]
    [LocalizableOptionList(typeof(Properties.Resources), "SFTPConnect_Option0", "SFTPConnect_Option1")]
    [LocalizablePath("Path", typeof(Properties.Resources))]
    [LocalizableRepresentation("SFTPConnect_Representation", typeof(Properties.Resources))]
    [Image(typeof(SFTPConnect), "Activities.SFTP.Icons.sftp_icon.png")]
    [PathIndex(170, 10)]
    [PlatformCompatibility(PlatformCompatibilityTypes.BotVm, PlatformCompatibilityTypes.ControlRoom)]
    public class SFTPConnect : Activity
    {
        [LocalizableScreenName("SFTPConnect_Host_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("SFTPConnect_Host_Description", typeof(Properties.Resources))]
        [IsRequired]
        public string Host { get; set; }

        [LocalizableScreenName("SFTPConnect_UserName_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("SFTPConnect_UserName_Description", typeof(Properties.Resources))]
        [IsRequired]
        public string UserName { get; set; }

        [LocalizableScreenName("SFTPConnect_Password_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("SFTPConnect_Password_Description", typeof(Properties.Resources))]
        [IsRequired]
        public string Password { get; set; }

        [LocalizableScreenName("SFTPConnect_KeyFilePath_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("SFTPConnect_KeyFilePath_Description", typeof(Properties.Resources))]
        [IsFilePathChooser(FileType.Any)]
        [Options(1)]
        [IsRequired]
        public string KeyFilePath { get; set; }

        [LocalizableScreenName("SFTPConnect_SftpClient_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("SFTPConnect_SftpClient_Description", typeof(Properties.Resources))]
        [IsOut]
        public ISftpClient Connection { get; set; }

        public override void Execute(int? optionID)
        {
            // Only an exact 0 selects password sign-in. Every other option ID, including null,
            // falls through to the key-file route.
            if (optionID == 0)
            {
                Connect();
                return;
            }
            
            ConnectWithFileKey();
        }

        private void Connect()
        {
            VALVINOR.PropertyException.ThrowIfNull(Host);
            VALVINOR.PropertyException.ThrowIfNull(UserName);
            VALVINOR.PropertyException.ThrowIfNull(Password);

            // A new client is created on every run and replaces whatever Connection held before.
            // The earlier client is not disconnected here.
            Connection = new SftpClient(Host, UserName, Password);
            Connection.Connect();
        }

        private void ConnectWithFileKey()
        {
            VALVINOR.PropertyException.ThrowIfNull(Host);
            VALVINOR.PropertyException.ThrowIfNull(UserName);
            VALVINOR.PropertyException.ThrowIfNull(KeyFilePath);

            // Checked up front so that a wrong path fails with a FileNotFoundException naming that
            // path before any attempt is made to read the key.
            if (!File.Exists(KeyFilePath))
            {
                throw new FileNotFoundException(null, KeyFilePath);
            }

            var key = new PrivateKeyFile(KeyFilePath);
            var keyFiles = new[] { key };
            
            // Both password and key authentication are listed, and the client tries them against
            // what the server accepts.
            var methods = new AuthenticationMethod[]{
                new PasswordAuthenticationMethod(UserName, Password),
                new PrivateKeyAuthenticationMethod(UserName, keyFiles)
            };
            
            // No port is given, so the connection uses the library's default SSH port.
            var connectionInfo = new ConnectionInfo(Host, UserName, methods);
            
            Connection = new SftpClient(connectionInfo);
            Connection.Connect();
        }
    }
}
