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
    /// The <see cref="DownloadDirectory"/> activity downloads a directory, from a specified path, on a specified server, to a specified path on the local machine (the machine on which <see cref="BR.AN.PackageServices.RuntimeServices.EngineService"/> is running).
    /// Depending on the value of the <see cref="ShouldCreateLocalDirectory"/> property, either the specified directory (and its contents) or its contents will be downloaded.
    /// </summary>

    [LocalizableScreenName("DownloadDirectory_ScreenName", typeof(Resources))]
    [LocalizableDescription("DownloadDirectory_Description", typeof(Resources))]
    [LocalizableRepresentation("DownloadDirectory_Representation", typeof(Resources))]
    [Image(typeof(DownloadDirectory), "Activities.FTP2.Icons.download_directory_icon.png")]
    [PathIndex(170, 80)]
    public class DownloadDirectory : FTP2BaseActivity
    {
        /// <summary>
        /// The null file system is passed through to the base, as in the other activities.
        /// </summary>
        public DownloadDirectory() : this(null)
        {
        }

        /// <summary>
        /// Determines whether the specified local parent (containing) directory will be created to store the downloaded directory and its contents (if it does not already exist) or not.
        /// </summary>

        [LocalizableScreenName("ShouldCreateLocalDirectory_ScreenName", typeof(Resources))]
        [LocalizableDescription("ShouldCreateLocalDirectory_Description", typeof(Resources))]
        [IsRequired(true)]
        public bool ShouldCreateLocalDirectory { get; set; } = true;

        /// <summary>
        /// Taking an IFileSystem lets the local directory checks and the directory creation run
        /// against a mock in tests.
        /// </summary>
        public DownloadDirectory(IFileSystem fileSystem) : base(fileSystem)
        {
        }

        /// <summary>
        /// The path of the directory to be downloaded. The path is relative to the base directory of the connection.
        /// </summary>
    
        [LocalizableScreenName("ServerDirectoryPath_ScreenName", typeof(Resources))]
        [LocalizableDescription("ServerDirectoryPath_Description", typeof(Resources))]
        [IsRequired(true)]
        public string ServerDirectoryPath { get; set; }

        /// <summary>
        /// The path of the parent directory on the local machine (the machine on which <see cref="BR.AN.PackageServices.RuntimeServices.EngineService"/> is running), where the downloaded directory and its contents (or simply its contents) will be stored.
        /// </summary>
    
        [LocalizableScreenName("LocalParentDirectoryPath_ScreenName", typeof(Resources))]
        [LocalizableDescription("LocalParentDirectoryPath_Description", typeof(Resources))]
        [IsFilePathChooser(true)]
        [IsRequired(true)]
        public string LocalParentDirectoryPath { get; set; }

        /// <summary>
        /// Every clash is checked before anything is written, so nothing existing on the local side
        /// is overwritten. When ShouldCreateLocalDirectory is true, the new local folder is created
        /// before the download, so a failed download can leave it behind, empty or partly filled.
        /// </summary>
        public override void Execute(int? optionID)
        {
            // Validate properties
            PropertyException.ThrowIfNull(ServerDirectoryPath, nameof(ServerDirectoryPath));
            PropertyException.ThrowIfNull(LocalParentDirectoryPath, nameof(LocalParentDirectoryPath));

            // Ensure that the connection to the server is opened
            CheckConnection();

            // Set the path of the local directory (parent or downloaded)
            string directoryPath = string.Empty;

            // Prepare server and local paths
            string serverPath = PreparePath(ServerDirectoryPath, true);
            // The false flag prepares the path as a local one, not a server one.
            string localPath = PreparePath(LocalParentDirectoryPath, false);

            // Check that the converted paths are valid
            CheckServerDirectory(serverPath);
            // The local parent must already exist in both branches; only the child folder is ever
            // created.
            CheckLocalDirectory(localPath);

            // If the ShouldCreateLocalDirectory property is true, the directory itself will be downloaded
            if (ShouldCreateLocalDirectory)
            {
                // Get the directory name from the server path
                string directoryName = GetElementName(serverPath);
                // Combine the local parent path and the directory name
                directoryPath = CombinePath(localPath, directoryName);
                // Check that there is not an element at the path of the local directory
                CheckNoLocalElement(directoryPath);
                // Create the local directory
                FileSystem.Directory.CreateDirectory(directoryPath);
            }
            // If the ShouldCreateLocalDirectory property is false, only the content of the directory will be downloaded
            else
            {
                // Without a new folder, the content lands straight in the parent, so each
                // top-level server entry is checked against the local entries. Example: with
                // "a.txt" on the server and "a.txt" locally, the check throws before any transfer.
                // Only the top level is checked, not nested entries.
                directoryPath = localPath;
                // Use the GetListing method to get all the elements contained in the directory
                foreach (string elementName in Connection.GetListing(serverPath).Select(i => i.Name))
                {
                    // Combine the local directory path and the element name
                    string elementPath = CombinePath(directoryPath, elementName);
                    // Check that there is not an element at the path of the element in the local directory
                    CheckNoLocalElement(elementPath);
                }
            }

            // Download the specified server directory and add it to the local directory (if the ShouldCreateLocalDirectory property is false, only its content will be downloaded)
            Connection.DownloadDirectory(directoryPath, serverPath);
        }
    }
}
