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
    /// The <see cref="MoveDirectory"/> activity moves a directory, from a specified path to a new specified parent directory, on a specified server.
    /// </summary>

    [LocalizableScreenName("MoveDirectory_ScreenName", typeof(Resources))]
    [LocalizableDescription("MoveDirectory_Description", typeof(Resources))]
    [LocalizableRepresentation("MoveDirectory_Representation", typeof(Resources))]
    [Image(typeof(MoveDirectory), "Activities.FTP2.Icons.move_directory_icon.png")]
    [PathIndex(170, 120)]
    public class MoveDirectory : FTP2BaseActivity
    {
        /// <summary>
        /// The null file system is passed through to the base, as in the other activities.
        /// </summary>
        public MoveDirectory() : this(null)
        {
        }

        /// <summary>
        /// The file system is passed to the base; this activity itself works only on the server.
        /// </summary>
        public MoveDirectory(IFileSystem fileSystem) : base(fileSystem)
        {
        }

        /// <summary>
        /// The path of the directory to be moved. The path is relative to the base directory of the connection.
        /// </summary>

        [LocalizableScreenName("ServerDirectoryPath_ScreenName", typeof(Resources))]
        [LocalizableDescription("ServerDirectoryPath_Description", typeof(Resources))]
        [IsRequired(true)]
        public string ServerDirectoryPath { get; set; }

        /// <summary>
        /// The relative path to the new parent directory to which the directory will be moved. The path is relative to the base directory of the connection.
        /// </summary>

        [LocalizableScreenName("ServerNewParentDirectoryPath_ScreenName", typeof(Resources))]
        [LocalizableDescription("ServerNewParentDirectoryPath_Description", typeof(Resources))]
        [IsRequired(true)]
        public string ServerNewParentDirectoryPath { get; set; }

        /// <summary>
        /// The directory keeps its name and changes only its parent. Example: moving "a/x" into "b"
        /// gives "b/x".
        /// </summary>
        public override void Execute(int? optionID)
        {
            // Validate properties
            PropertyException.ThrowIfNull(ServerDirectoryPath, nameof(ServerDirectoryPath));
            // Both paths are checked for null before any server call.
            PropertyException.ThrowIfNull(ServerNewParentDirectoryPath, nameof(ServerNewParentDirectoryPath));

            // Ensure that the connection to the server is opened
            CheckConnection();

            // Prepare server paths
            string serverPath = PreparePath(ServerDirectoryPath, true);
            // The name is taken before the paths are validated; an invalid source path fails at
            // the directory check below.
            string directoryName = GetElementName(serverPath);
            // The new parent is prepared like any other server path, relative to the base folder.
            string newPath = PreparePath(ServerNewParentDirectoryPath, true);
            
            // Combine the new relative path to the parent directory and the name of the directory
            string directoryNewPath = CombinePath(newPath, directoryName);

            // Check that the converted paths are valid
            CheckServerDirectory(serverPath);
            // The destination parent must already exist; it is never created by this activity.
            CheckServerDirectory(newPath);
            // Moving a directory into its current parent resolves to the same path, so this check
            // throws on it.
            CheckNoServerElement(directoryNewPath);

            // Move the specified directory (at the specified path) to the new parent directory
            Connection.MoveDirectory(serverPath, directoryNewPath);
        }
    }
}
