/*
 * Sends one local file to the SFTP server. Execute checks the remote target, the local file and
 * the client, and rejects a closed connection. It then derives the final remote file path from the
 * target and the local file name, and streams the local file up.
 */
using System.IO.Abstractions;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using VALVINOR.Extensions;
using Splat;

namespace Activities.SFTP
{
    [LocalizableScreenName("UploadFile_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("UploadFile_Description", typeof(Properties.Resources))]
    [LocalizableRepresentation("UploadFile_Representation", typeof(Properties.Resources))]
    [PathIndex(170, 40)]
    public class UploadFile : SFTPBaseActivity
    {
        public UploadFile() : this(null) { }
        public UploadFile(IFileSystem fileSystem) : base(fileSystem) { }

        [LocalizableScreenName("UploadFile_RemotePath_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("UploadFile_RemotePath_Description", typeof(Properties.Resources))]
        [IsRequired]
        public string RemotePath { get; set; }

        [LocalizableScreenName("UploadFile_FilePath_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("UploadFile_FilePath_Description", typeof(Properties.Resources))]
        [IsFilePathChooser(FileType.Any)]
        [IsRequired]
        public string FilePath { get; set; }

        public override void Execute(int? optionID)
        {
            VALVINOR.PropertyException.ThrowIfNull(RemotePath);
            VALVINOR.PropertyException.ThrowIfNull(FilePath);
            VALVINOR.PropertyException.ThrowIfNull(Connection);
            
            Connection.ThrowIfDisconnected();

            // With C:\data\a.txt, target /in/ gives /in/a.txt. Target /in/b.csv gives /in/b.txt,
            // which keeps the remote name but uses the local extension.
            var combinedPath = PreparePathForUpload(RemotePath, FilePath);

            // The file is opened read-only and disposed after the upload, even when the upload
            // throws. A missing local file fails here, before anything is sent.
            using (var stream = FileSystem.File.OpenRead(FilePath))
            {
                Connection.UploadFile(stream, combinedPath);
            }
        }
    }
}
