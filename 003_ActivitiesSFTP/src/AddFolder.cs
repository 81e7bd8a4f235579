/*
 * Creates one folder on the SFTP server through a client that is already connected. Execute checks
 * that the path and the client are set, rejects a client that is no longer connected, and then
 * asks the server to make the directory.
 */
using System.IO.Abstractions;
using VALVINOR.Core.Attributes;
using VALVINOR.Extensions;
using Splat;

namespace Activities.SFTP
{
    [LocalizableScreenName("AddFolder_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("AddFolder_Description", typeof(Properties.Resources))]
    [LocalizableRepresentation("AddFolder_Representation", typeof(Properties.Resources))]
    [PathIndex(170, 50)]
    public class AddFolder : SFTPBaseActivity
    {
        /// <summary>
        /// The parameterless constructor passes null, so the base class resolves the file system
        /// from the service locator only if something asks for it, which Execute here never does.
        /// </summary>
        public AddFolder() : this(null) { }
        public AddFolder(IFileSystem fileSystem) : base(fileSystem) { }

        [LocalizableScreenName("GetListOfFiles_RemoteDirectory_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("GetListOfFiles_RemoteDirectory_Description", typeof(Properties.Resources))]
        [IsRequired]
        public string RemotePath { get; set; }

        public override void Execute(int? optionID)
        {
            VALVINOR.PropertyException.ThrowIfNull(RemotePath);
            VALVINOR.PropertyException.ThrowIfNull(Connection);

            Connection.ThrowIfDisconnected();

            Connection.CreateDirectory(RemotePath);
        }
    }
}
