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
    /// The <see cref="DeleteDirectory"/> activity deletes a directory, at a specified relative path, on a specified server.
    /// </summary>

    [LocalizableScreenName("DeleteDirectory_ScreenName", typeof(Resources))]
    [LocalizableDescription("DeleteDirectory_Description", typeof(Resources))]
    [LocalizableRepresentation("DeleteDirectory_Representation", typeof(Resources))]
    [Image(typeof(DeleteDirectory), "Activities.FTP2.Icons.delete_directory_icon.png")]
    [PathIndex(170, 60)]
    public class DeleteDirectory : FTP2BaseActivity
    {
        /// <summary>
        /// The null file system is passed through to the base, as in the other activities.
        /// </summary>
        public DeleteDirectory() : this(null)
        {
        }

        public DeleteDirectory(IFileSystem fileSystem) : base(fileSystem)
        {
        }

        /// <summary>
        /// The path of the directory to be deleted. The path is relative to the base directory of the connection.
        /// </summary>

        [LocalizableScreenName("ServerDirectoryPath_ScreenName", typeof(Resources))]
        [LocalizableDescription("ServerDirectoryPath_Description", typeof(Resources))]
        [IsRequired(true)]
        public string ServerDirectoryPath { get; set; }

        /// <summary>
        /// The directory check runs first so that a path that names a file, or names nothing, fails
        /// before any delete is sent to the server.
        /// </summary>
        public override void Execute(int? optionID)
        {
            // Validate properties
            PropertyException.ThrowIfNull(ServerDirectoryPath, nameof(ServerDirectoryPath));

            // Ensure that the connection to the server is opened
            CheckConnection();

            // Get the absolute server path of the server directory
            string serverPath = PreparePath(ServerDirectoryPath, true);
            
            // Make sure that the specified server path directs to a directory on the server
            CheckServerDirectory(serverPath);
            
            // Delete the directory at the specified server path
            Connection.DeleteDirectory(serverPath);
        }
    }
}
