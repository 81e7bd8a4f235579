using System.IO;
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
    /// The <see cref="CreateDirectory"/> activity creates a directory, at a specified path, on a specified server.
    /// </summary>

    [LocalizableScreenName("CreateDirectory_ScreenName", typeof(Resources))]
    [LocalizableDescription("CreateDirectory_Description", typeof(Resources))]
    [LocalizableRepresentation("CreateDirectory_Representation", typeof(Resources))]
    [Image(typeof(CreateDirectory), "Activities.FTP2.Icons.create_directory_icon.png")]
    [PathIndex(170, 50)]
    public class CreateDirectory : FTP2BaseActivity
    {
        /// <summary>
        /// The parameterless constructor passes a null file system to the base, which decides what
        /// file system to use in that case; the designer and runtime need this constructor to
        /// create the activity.
        /// </summary>
        public CreateDirectory() : this(null)
        {
        }

        /// <summary>
        /// Taking an IFileSystem lets tests substitute a mock file system for the real one.
        /// </summary>
        public CreateDirectory(IFileSystem fileSystem) : base(fileSystem)
        {
        }

        /// <summary>
        /// The relative path to the parent directory on the server. The path is relative to the base directory of the connection.
        /// </summary>

        [LocalizableScreenName("ServerParentDirectoryPath_ScreenName", typeof(Resources))]
        [LocalizableDescription("ServerParentDirectoryPath_Description", typeof(Resources))]
        [IsRequired(true)]
        public string ServerParentDirectoryPath { get; set; }

        /// <summary>
        /// The name of the directory to be created.
        /// </summary>

        [LocalizableScreenName("DirectoryName_ScreenName", typeof(Resources))]
        [LocalizableDescription("DirectoryName_Description", typeof(Resources))]
        [IsRequired(true)]
        public string DirectoryName { get; set; }

        /// <summary>
        /// The checks run before anything is created, so a failed check leaves the server
        /// unchanged; nothing existing is overwritten.
        /// </summary>
        public override void Execute(int? optionID)
        {
            // Validate properties
            PropertyException.ThrowIfNull(ServerParentDirectoryPath, nameof(ServerParentDirectoryPath));
            // Null is rejected here, but an empty or malformed name is left to CheckElementName
            // below.
            PropertyException.ThrowIfNull(DirectoryName, nameof(DirectoryName));

            // Ensure that the connection to the server is opened
            CheckConnection();
            // Ensure that the directory name is valid
            CheckElementName(DirectoryName);

            // Get the absolute server path of the parent server directory 
            string serverParentPath = PreparePath(ServerParentDirectoryPath, true);
            // Combine the server path of the parent server directory and the (user-inputted) directory name
            string directoryPath = CombinePath(serverParentPath, DirectoryName);

            // Throw an exception if the specified parent server directory path does not directs to a directory on the server
            CheckServerDirectory(serverParentPath);
            // Throw an exception if there is already a directory/file with the specified name at the specified location
            CheckNoServerElement(directoryPath);

            // Create a directory, at a specified path, on a specified server
            Connection.CreateDirectory(directoryPath);
        }
    }
}
