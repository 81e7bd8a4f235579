/*
 * Closes the SFTP session held in Connection. Execute requires a client and throws if that client
 * is already disconnected, so disconnecting the same client twice fails on the second call.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using VALVINOR.Extensions;
using Renci.SshNet;

namespace Activities.SFTP
{
    [LocalizableScreenName("SFTPDisconnect_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("SFTPDisconnect_Description", typeof(Properties.Resources))]
    [LocalizablePath("Path", typeof(Properties.Resources))]
    [LocalizableRepresentation("SFTPDisconnect_Representation", typeof(Properties.Resources))]
    [Image(typeof(SFTPDisconnect), "Activities.SFTP.Icons.sftp_icon.png")]
    [PlatformCompatibility(PlatformCompatibilityTypes.BotVm, PlatformCompatibilityTypes.ControlRoom)]
    [PathIndex(170, 70)]
    public class SFTPDisconnect : Activity
    {
        [LocalizableScreenName("SFTPConnect_SftpClient_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("SFTPConnect_SftpClient_Description", typeof(Properties.Resources))]
        [IsRequired]
        public ISftpClient Connection { get; set; }

        public override void Execute(int? optionID)
        {
            VALVINOR.PropertyException.ThrowIfNull(Connection);

            Connection.ThrowIfDisconnected();

            // This only ends the session. The client object stays in the property and is not
            // disposed here.
            Connection.Disconnect();
        }
    }
}
