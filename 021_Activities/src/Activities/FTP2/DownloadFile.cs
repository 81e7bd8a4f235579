using System.IO.Abstractions;

using Activities.FTP2.Core;
using Activities.FTP2.Properties;

using VALVINOR;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;

using FluentFTP;

namespace Activities.FTP2
{
    /// <summary>
    /// The <see cref="DownloadFile"/> activity downloads a file, at a specified path, on a specified server, to a specified path on the local machine (the machine on which <see cref="BR.AN.PackageServices.RuntimeServices.EngineService"/> is running).
    /// </summary>

    [LocalizableScreenName("DownloadFile_ScreenName", typeof(Resources))]
    [LocalizableDescription("DownloadFile_Description", typeof(Resources))]
    [LocalizableRepresentation("DownloadFile_Representation", typeof(Resources))]
    [Image(typeof(DownloadFile), "Activities.FTP2.Icons.download_file_icon.png")]
    [PathIndex(170, 90)]
    public class DownloadFile : FTP2BaseActivity
    {
        /// <summary>
        /// The null file system is passed through to the base, as in the other activities.
        /// </summary>
        public DownloadFile() : this(null)
        {
        }

        /// <summary>
        /// Taking an IFileSystem lets the local checks be tested against a mock.
        /// </summary>
        public DownloadFile(IFileSystem fileSystem) : base(fileSystem)
        {
        }

        /// <summary>
        /// The path of the file to be downloaded. The path is relative to the base directory of the connection.
        /// </summary>
    
        [LocalizableScreenName("ServerFilePath_ScreenName", typeof(Resources))]
        [LocalizableDescription("ServerFilePath_Description", typeof(Resources))]
        [IsRequired(true)]
        public string ServerFilePath { get; set; }

        /// <summary>
        /// The path of the parent directory on the local machine (the machine on which <see cref="BR.AN.PackageServices.RuntimeServices.EngineService"/> is running), where the downloaded file will be stored.
        /// </summary>

        [LocalizableScreenName("LocalParentDirectoryPath_ScreenName", typeof(Resources))]
        [LocalizableDescription("LocalParentDirectoryPath_Description", typeof(Resources))]
        [IsFilePathChooser(true)]
        [IsRequired(true)]
        public string LocalParentDirectoryPath { get; set; }

        /// <summary>
        /// The local file keeps the server file's name. Example: a server path "docs/r.pdf" with a
        /// parent "C:\out" gives "C:\out\r.pdf".
        /// </summary>
        public override void Execute(int? optionID)
        {
            // Validate properties
            PropertyException.ThrowIfNull(ServerFilePath, nameof(ServerFilePath));
            // Null is rejected here; whether the path exists is checked after the paths are
            // prepared.
            PropertyException.ThrowIfNull(LocalParentDirectoryPath, nameof(LocalParentDirectoryPath));

            // Ensure that the connection to the server is opened
            CheckConnection();

            // Prepare server and local paths
            string localPath = PreparePath(LocalParentDirectoryPath, false);
            // The combined paths are only computed here; they are validated together below, before
            // any transfer.
            string serverPath = PreparePath(ServerFilePath, true);
            
            // Get the local file name from the server path
            string fileName = GetElementName(serverPath);
            // Combine the local parent path and the file name.
            string filePath = CombinePath(localPath, fileName);

            // Check that the converted paths are valid
            CheckServerFile(serverPath);
            // The parent folder must already exist; it is never created by this activity.
            CheckLocalDirectory(localPath);
            // A file or a folder that already has the target name makes the activity throw, so
            // nothing is overwritten.
            CheckNoLocalElement(filePath);

            // Download the file at the specified server path and add it to the local directory, with its source name
            Connection.DownloadFile(filePath, serverPath);
        }
    }
}
