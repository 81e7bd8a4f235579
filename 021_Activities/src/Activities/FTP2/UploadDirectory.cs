using System.IO;
using System.IO.Abstractions;
using System.Linq;

using Activities.FTP2.Core;
using Activities.FTP2.Properties;

using VALVINOR;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;

using FluentFTP;

namespace Activities.FTP2
{
    /// <summary>
    /// The <see cref="UploadDirectory"/> activity uploads a directory, from a specified path on the local machine (the machine on which <see cref="BR.AN.PackageServices.RuntimeServices.EngineService"/> is running), to a specified parent (containing) directory, on a specified server.
    /// 
    /// Depending on the value of the <see cref="ShouldCreateServerDirectory"/> property, either the specified directory (and its contents) or simply its contents will be uploaded.
    /// </summary>

    [LocalizableScreenName("UploadDirectory_ScreenName", typeof(Resources))]
    [LocalizableDescription("UploadDirectory_Description", typeof(Resources))]
    [LocalizableRepresentation("UploadDirectory_Representation", typeof(Resources))]
    [Image(typeof(UploadDirectory), "Activities.FTP2.Icons.upload_directory_icon.png")]
    [PathIndex(170, 100)]
    public class UploadDirectory : FTP2BaseActivity
    {
        /// <summary>
        /// The null file system is passed through to the base, as in the other activities.
        /// </summary>
        public UploadDirectory() : this(null)
        {
        }

        /// <summary>
        /// Determines whether the specified server parent (containing) directory will be created to store the uploaded directory and its contents (if it does not already exist) or not.
        /// </summary>

        [LocalizableScreenName("ShouldCreateServerDirectory_ScreenName", typeof(Resources))]
        [LocalizableDescription("ShouldCreateServerDirectory_Description", typeof(Resources))]
        [IsRequired(true)]
        public bool ShouldCreateServerDirectory { get; set; } = true;

        /// <summary>
        /// Taking an IFileSystem lets the local enumeration be tested against a mock.
        /// </summary>
        public UploadDirectory(IFileSystem fileSystem) : base(fileSystem)
        {
        }

        /// <summary>
        /// The relative path to the parent directory on the server where the uploaded directory and contents (or simply its contents) will be stored. The path is relative to the base directory of the connection.
        /// </summary>

        [LocalizableScreenName("ServerParentDirectoryPath_ScreenName", typeof(Resources))]
        [LocalizableDescription("ServerParentDirectoryPath_Description", typeof(Resources))]
        [IsRequired(true)]
        public string ServerParentDirectoryPath { get; set; }
    
        /// <summary>
        /// The path of the directory on the local machine (the machine on which <see cref="BR.AN.PackageServices.RuntimeServices.EngineService"/> is running) to be uploaded.
        /// </summary>

        [LocalizableScreenName("LocalDirectoryPath_ScreenName", typeof(Resources))]
        [LocalizableDescription("LocalDirectoryPath_Description", typeof(Resources))]
        [IsFilePathChooser(true)]
        [IsRequired(true)]
        public string LocalDirectoryPath { get; set; }

        /// <summary>
        /// All clashes are checked before any upload, so nothing existing on the server is
        /// overwritten. The remote folder is created before the upload, so a failed upload can
        /// leave it behind.
        /// </summary>
        public override void Execute(int? optionID)
        {
            // Validate properties
            PropertyException.ThrowIfNull(ServerParentDirectoryPath, nameof(ServerParentDirectoryPath));
            // Both paths are checked for null before any path is prepared.
            PropertyException.ThrowIfNull(LocalDirectoryPath, nameof(LocalDirectoryPath));

            // Ensure that the connection to the server is opened
            CheckConnection();

            // Set the path of the remote directory (parent or uploaded)
            string directoryPath = string.Empty;
            
            // Prepare local and remote paths
            string localPath = PreparePath(LocalDirectoryPath, false);
            // The true flag prepares the path as a server path relative to the base folder.
            string serverPath = PreparePath(ServerParentDirectoryPath, true);

            // Check that the converted paths are valid
            CheckServerDirectory(serverPath);
            // The server parent must already exist; only the child folder is ever created on the
            // server.
            CheckLocalDirectory(localPath);

            // If the ShouldCreateServerDirectory property is true, the directory itself will be uploaded
            if (ShouldCreateServerDirectory)
            {
                // Get the directory name from the local path
                string directoryName = GetElementName(localPath);

                // Combine the remote parent path and the directory name
                directoryPath = CombinePath(serverPath, directoryName);

                // Check that there is not an element at the path of the remote directory
                CheckNoServerElement(directoryPath);

                // Create the remote directory
                Connection.CreateDirectory(directoryPath);
            }
            // If the ShouldCreateServerDirectory property is false, only the content of the directory will be uploaded
            else
            {
                // Without a new folder, the content lands straight in the server parent, so each
                // top-level local entry is checked against the server. Each local entry is
                // prepared as a local path before its name is taken, so names are derived the same
                // way as elsewhere. Only the top level is checked.
                directoryPath = serverPath;

                // Enumerate all the elements contained in the local directory
                foreach (string elementName in FileSystem.Directory.EnumerateFileSystemEntries(localPath).Select(i => GetElementName(PreparePath(i, false))))
                {
                    // Combine the remote directory path and the element name
                    string elementPath = CombinePath(directoryPath, elementName);

                    // Check that there is not a remote element at the path of the element in the remote directory
                    CheckNoServerElement(elementPath);
                }
            }

            // Upload the specified local directory and add it to the server parent directory (if the ShouldCreateServerDirectory property is false, only its content will be uploaded)
            Connection.UploadDirectory(localPath, directoryPath);
        }
    }
}
