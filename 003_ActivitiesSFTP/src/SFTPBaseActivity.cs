/*
 * Shared base for the SFTP activities that work on an open connection. It holds the client they
 * use and lazily supplies a file-system abstraction for local disk work. It also turns a target
 * path given by the user into a full file path for uploads and downloads. The extension method
 * lets each activity refuse a disconnected client before doing any remote work.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using System.Runtime.Serialization;
using Activities.SFTP.Properties;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using VALVINOR.Extensions;
using Renci.SshNet;
using Splat;

namespace Activities.SFTP
{
    [LocalizablePath("Path", typeof(Resources))]
    [Image(typeof(SFTPDisconnect), "Activities.SFTP.Icons.sftp_icon.png")]
    [PlatformCompatibility(PlatformCompatibilityTypes.BotVm, PlatformCompatibilityTypes.ControlRoom)]
    public abstract class SFTPBaseActivity : Activity
    {
        /// <summary>
        /// Excluded from data-contract serialization. A null value here means the file system is
        /// fetched from the locator on first use.
        /// </summary>
        [IgnoreDataMember]
        private IFileSystem? _fileSystem;

        protected SFTPBaseActivity(
            [AllowNull] IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        [LocalizableScreenName("SFTPConnect_SftpClient_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("SFTPConnect_SftpClient_Description", typeof(Properties.Resources))]
        [IsRequired]
        public ISftpClient Connection { get; set; }

        /// <summary>
        /// The service is resolved once and then cached. A caller can supply its own IFileSystem
        /// through the constructor, and otherwise the one registered with Splat is used.
        /// </summary>
        protected IFileSystem FileSystem => _fileSystem ?? (_fileSystem = Locator.Current.GetRequiredService<IFileSystem>());

        /// <summary>
        /// A remote target ending in a separator counts as a folder, so the local file name is
        /// appended: /up/ with C:\data\a.txt gives /up/a.txt. A target with an extension keeps its
        /// name but takes the local extension: /up/b.csv gives /up/b.txt. Any other target is
        /// treated as a folder, and the local name is appended.
        /// </summary>
        public string PreparePathForUpload(string remotePath, string localPath)
        {
            if (string.IsNullOrWhiteSpace(FileSystem.Path.GetFileNameWithoutExtension(remotePath)))
            {
                return FileSystem.Path.Combine(remotePath, FileSystem.Path.GetFileName(localPath));
            }

            if (!String.IsNullOrEmpty(FileSystem.Path.GetExtension(remotePath)))
            {
                return FileSystem.Path.ChangeExtension(remotePath, FileSystem.Path.GetExtension(localPath));
            }

            return FileSystem.Path.Combine(remotePath, FileSystem.Path.GetFileName(localPath));
        }

        /// <summary>
        /// Mirrors PreparePathForUpload with the roles swapped. The local path decides the shape of
        /// the result, and the remote path supplies the file name or the extension.
        /// </summary>
        public string PreparePathForDownload(string localPath, string remotePath)
        {
            if (string.IsNullOrWhiteSpace(FileSystem.Path.GetFileNameWithoutExtension(localPath)))
            {
                return FileSystem.Path.Combine(localPath, FileSystem.Path.GetFileName(remotePath));
            }

            if (!String.IsNullOrEmpty(FileSystem.Path.GetExtension(localPath)))
            {
                return FileSystem.Path.ChangeExtension(localPath, FileSystem.Path.GetExtension(remotePath));
            }

            return FileSystem.Path.Combine(localPath, FileSystem.Path.GetFileName(remotePath));
        }
    }

    /// <summary>
    /// Every activity that works on an existing connection calls this before its remote calls. A
    /// closed session therefore fails with a localized InvalidOperationException rather than
    /// somewhere inside the client.
    /// </summary>
    internal static class SftpClientExtensions
    {
        internal static void ThrowIfDisconnected(this ISftpClient client)
        {
            if (!client.IsConnected)
            {
                throw new InvalidOperationException(Resources.SFTP_Exception_IsDisconnected);
            }
        }
    }
}
