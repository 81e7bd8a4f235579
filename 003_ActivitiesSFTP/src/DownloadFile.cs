/*
 * Copies one remote file to the local disk. Execute validates its inputs and the connection, and
 * turns the chosen local folder or file path into the final target through PreparePathForDownload.
 * It then makes sure the target's parent folders exist and streams the remote file into a newly
 * created local file.
 */
using System.IO.Abstractions;
using Activities.SFTP.Properties;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using VALVINOR.Extensions;
using Splat;

namespace Activities.SFTP
{
    [LocalizableScreenName("DownloadFile_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("DownloadFile_Description", typeof(Properties.Resources))]
    [LocalizableRepresentation("DownloadFile_Representation", typeof(Properties.Resources))]
    [PathIndex(170, 30)]
    public class DownloadFile : SFTPBaseActivity
    {
        public DownloadFile() : this(null) { }
        public DownloadFile(IFileSystem fileSystem) : base(fileSystem) { }

        [LocalizableScreenName("DownloadFile_FileDirectoryPath_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("DownloadFile_FileDirectoryPath_Description", typeof(Properties.Resources))]
        [IsRequired]
        public string RemoteFilePath { get; set; }

        [LocalizableScreenName("DownloadFile_FolderPath_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("DownloadFile_FolderPath_Description", typeof(Properties.Resources))]
        [IsFilePathChooser(FileType.None)]
        [IsRequired]
        public string FolderPath { get; set; }
        
        public override void Execute(int? optionID)
        {
            VALVINOR.PropertyException.ThrowIfNull(RemoteFilePath);
            VALVINOR.PropertyException.ThrowIfNull(FolderPath);
            VALVINOR.PropertyException.ThrowIfNull(Connection);

            Connection.ThrowIfDisconnected();

            // For FolderPath C:\out\ and RemoteFilePath /data/report.csv the target becomes
            // C:\out\report.csv. PreparePathForDownload covers the other shapes of FolderPath.
            var combinedPath = PreparePathForDownload(FolderPath, RemoteFilePath);

            // Creates the whole missing chain of local folders. GetParent returns null for a root
            // path, and the null-conditional then skips the Create call.
            FileSystem.Directory.GetParent(combinedPath)?.Create();

            // File.Create truncates any existing file at that path. The using block closes the
            // stream even when the download throws.
            using (var stream = FileSystem.File.Create(combinedPath))
            {
                Connection.DownloadFile(RemoteFilePath, stream);
            }
        }
    }
}
