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
    /// The <see cref="DeleteFile"/> activity deletes a file, at a specified relative path, on a specified server.
    /// </summary>

    [LocalizableScreenName("DeleteFile_ScreenName", typeof(Resources))]
    [LocalizableDescription("DeleteFile_Description", typeof(Resources))]
    [LocalizableRepresentation("DeleteFile_Representation", typeof(Resources))]
    [Image(typeof(DeleteFile), "Activities.FTP2.Icons.delete_file_icon.png")]
    [PathIndex(170, 70)]
    public class DeleteFile : FTP2BaseActivity
    {
        /// <summary>
        /// The null file system is passed through to the base, as in the other activities.
        /// </summary>
        public DeleteFile() : this(null)
        {
        }

        public DeleteFile(IFileSystem fileSystem) : base(fileSystem)
        {
        }

        /// <summary>
        /// The relative path to the file to be deleted. The path is relative to the base directory of the connection.
        /// </summary>

        [LocalizableScreenName("ServerFilePath_ScreenName", typeof(Resources))]
        [LocalizableDescription("ServerFilePath_Description", typeof(Resources))]
        [IsRequired(true)]
        public string ServerFilePath { get; set; }

        /// <summary>
        /// CheckServerFile rejects a path that names a directory, so this activity never removes a
        /// directory.
        /// </summary>
        public override void Execute(int? optionID)
        {
            // Validate properties
            PropertyException.ThrowIfNull(ServerFilePath, nameof(ServerFilePath));

            // Ensure that the connection to the server is opened
            CheckConnection();

            // Get the absolute server path of the file to be deleted
            string serverPath = PreparePath(ServerFilePath, true);
            
            // Make sure that the specified path directs to a file on the server
            CheckServerFile(serverPath);
            
            // Delete the file at the specified server path
            Connection.DeleteFile(serverPath);
        }
    }
}
