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
    /// The <see cref="UploadFile"/> activity uploads a file, from a specified path on the local machine (the machine on which <see cref="BR.AN.PackageServices.RuntimeServices.EngineService"/> is running), to a specified parent (containing) directory, on a specified server.
    /// </summary>

    [LocalizableScreenName("UploadFile_ScreenName", typeof(Resources))]
    [LocalizableDescription("UploadFile_Description", typeof(Resources))]
    [LocalizableRepresentation("UploadFile_Representation", typeof(Resources))]
    [Image(typeof(UploadFile), "Activities.FTP2.Icons.upload_file_icon.png")]
    [PathIndex(170, 110)]
    public class UploadFile : FTP2BaseActivity
    {
        /// <summary>
        /// The null file system is passed through to the base, as in the other activities.
        /// </summary>
        public UploadFile() : this(null)
        {
        }

        /// <summary>
        /// Taking an IFileSystem lets the local file check be tested against a mock.
        /// </summary>
        public UploadFile(IFileSystem fileSystem) : base(fileSystem)
        {
        }

        /// <summary>
        /// The relative path to the parent directory on the server where the uploaded file will be stored. The path is relative to the base directory of the connection.
        /// </summary>

        [LocalizableScreenName("ServerParentDirectoryPath_ScreenName", typeof(Resources))]
        [LocalizableDescription("ServerParentDirectoryPath_Description", typeof(Resources))]
        [IsRequired(true)]
        public string ServerParentDirectoryPath { get; set; }
    
        /// <summary>
        /// The path of the file on the local machine (the machine on which <see cref="BR.AN.PackageServices.RuntimeServices.EngineService"/> is running) to be uploaded.
        /// </summary>

        [LocalizableScreenName("LocalFilePath_ScreenName", typeof(Resources))]
        [LocalizableDescription("LocalFilePath_Description", typeof(Resources))]
        [IsFilePathChooser(true)]
        [IsRequired(true)]
        public string LocalFilePath { get; set; }

        /// <summary>
        /// The uploaded file keeps its local name. Example: "C:\in\r.pdf" with a parent "docs"
        /// gives "docs/r.pdf" on the server.
        /// </summary>
        public override void Execute(int? optionID)
        {
            // Validate properties
            PropertyException.ThrowIfNull(ServerParentDirectoryPath, nameof(ServerParentDirectoryPath));
            // Both paths are checked for null before any path is prepared.
            PropertyException.ThrowIfNull(LocalFilePath, nameof(LocalFilePath));

            // Ensure that the connection to the server is opened
            CheckConnection();

            // Prepare server and local paths
            string localPath = PreparePath(LocalFilePath, false);
            // The server path is relative to the connection's base folder.
            string serverPath = PreparePath(ServerParentDirectoryPath, true);
            // The name is taken before validation; a bad local path is rejected at the
            // CheckLocalFile call below.
            string elementName = GetElementName(localPath);

            // Combine the relative server path and the file name
            string filePath = CombinePath(serverPath, elementName);

            // Check that the converted paths are valid
            CheckLocalFile(localPath);
            // The server parent must already exist; this activity never creates it.
            CheckServerDirectory(serverPath);
            // A file or a folder already at the target makes the activity throw, so nothing is
            // overwritten.
            CheckNoServerElement(filePath);

            // Upload the file to the specified server relative path, with its source name
            Connection.UploadFile(localPath, filePath);
        }
    }
}
