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
    /// The <see cref="MoveFile"/> activity moves a file, from a specified path to a new specified parent directory, on a specified server.
    /// </summary>

    [LocalizableScreenName("MoveFile_ScreenName", typeof(Resources))]
    [LocalizableDescription("MoveFile_Description", typeof(Resources))]
    [LocalizableRepresentation("MoveFile_Representation", typeof(Resources))]
    [Image(typeof(MoveFile), "Activities.FTP2.Icons.move_file_icon.png")]
    [PathIndex(170, 130)]
    public class MoveFile : FTP2BaseActivity
    {
        /// <summary>
        /// The null file system is passed through to the base, as in the other activities.
        /// </summary>
        public MoveFile() : this(null)
        {
        }

        /// <summary>
        /// The file system is passed to the base; this activity itself works only on the server.
        /// </summary>
        public MoveFile(IFileSystem fileSystem) : base(fileSystem)
        {
        }

        /// <summary>
        /// The path of the file to be moved. The path is relative to the base directory of the connection.
        /// </summary>

        [LocalizableScreenName("ServerFilePath_ScreenName", typeof(Resources))]
        [LocalizableDescription("ServerFilePath_Description", typeof(Resources))]
        [IsRequired(true)]
        public string ServerFilePath { get; set; }

        /// <summary>
        /// The relative path to the new parent directory to which the file will be moved. The path is relative to the base directory of the connection.
        /// </summary>

        [LocalizableScreenName("ServerNewParentDirectoryPath_ScreenName", typeof(Resources))]
        [LocalizableDescription("ServerNewParentDirectoryPath_Description", typeof(Resources))]
        [IsRequired(true)]
        public string ServerNewParentDirectoryPath { get; set; }

        /// <summary>
        /// The file keeps its name; only its folder changes, so this activity cannot rename a file.
        /// </summary>
        public override void Execute(int? optionID)
        {
            // Validate properties
            PropertyException.ThrowIfNull(ServerFilePath, nameof(ServerFilePath));
            // Both paths are checked for null before any server call.
            PropertyException.ThrowIfNull(ServerNewParentDirectoryPath, nameof(ServerNewParentDirectoryPath));

            // Ensure that the connection to the server is opened
            CheckConnection();

            // Prepare server paths
            string newPath = PreparePath(ServerNewParentDirectoryPath, true);
            // The order of path preparation does not matter; all validation happens after the
            // paths are combined.
            string serverPath = PreparePath(ServerFilePath, true);
            // The file name is reused unchanged as the last segment of the destination path.
            string fileName = GetElementName(serverPath);
            
            // Combine new parent relative path and the file name
            string newServerPath = CombinePath(newPath, fileName);

            // Check that the converted paths are valid
            CheckServerFile(serverPath);
            // The destination parent must already exist as a directory on the server.
            CheckServerDirectory(newPath);
            // A file or a folder already at the destination makes the activity throw, so nothing
            // is overwritten.
            CheckNoServerElement(newServerPath);

            // Move the file, to the new directory, with the same name
            Connection.MoveFile(serverPath, newServerPath);
        }
    }
}
