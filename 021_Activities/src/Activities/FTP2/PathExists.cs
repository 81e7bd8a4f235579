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
    /// The <see cref="PathExists"/> activity checks whether or not the directory or file, at a specified path, exists on the server.
    /// </summary>

    [LocalizableScreenName("PathExists_ScreenName", typeof(Resources))]
    [LocalizableDescription("PathExists_Description", typeof(Resources))]
    [LocalizableOptionsDescriptions(typeof(Resources), nameof(Resources.PathExists_Options0_Description), nameof(Resources.PathExists_Options1_Description))]
    [LocalizableOptionList(typeof(Resources), nameof(Resources.PathExists_Options0), nameof(Resources.PathExists_Options1))]
    [Image(typeof(PathExists), "Activities.FTP2.Icons.path_exists_icon.png")]
    [PathIndex(170, 30)]
    public class PathExists : FTP2BaseActivity
    {
        /// <summary>
        /// The null file system is passed through to the base, as in the other activities.
        /// </summary>
        public PathExists() : this(null)
        {
        }

        /// <summary>
        /// The file system is passed to the base; this activity itself queries only the server.
        /// </summary>
        public PathExists(IFileSystem fileSystem) : base(fileSystem)
        {
        }

        /// <summary>
        /// The path of the file. The path is relative to the base directory of the connection.
        /// </summary>

        [LocalizableScreenName("ServerFilePath_ScreenName", typeof(Resources))]
        [LocalizableDescription("ServerFilePath_Description", typeof(Resources))]
        [IsRequired(true)]
        [Options(0)]
        public string ServerFilePath { get; set; }

        /// <summary>
        /// The path of the directory. The path is relative to the base directory of the connection.
        /// </summary>

        [LocalizableScreenName("ServerDirectoryPath_ScreenName", typeof(Resources))]
        [LocalizableDescription("ServerDirectoryPath_Description", typeof(Resources))]
        [IsRequired(true)]
        [Options(1)]
        public string ServerDirectoryPath { get; set; }

        /// <summary>
        /// The existence (or not) of the file or directory.
        /// </summary>

        [LocalizableScreenName("PathExistence_ScreenName", typeof(Resources))]
        [LocalizableDescription("PathExistence_Description", typeof(Resources))]
        [IsOut(true, false)]
        public bool PathExistence { get; set; }

        /// <summary>
        /// Unlike the other activities, only the property for the selected option is required, so
        /// null validation happens inside each case.
        /// </summary>
        public override void Execute(int? optionID)
        {
            // Ensure that the connection to the server is opened
            CheckConnection();

            // Option 0 checks for a file and option 1 for a directory, matching the Options
            // attributes on the two path properties.
            switch (optionID)
            {
                // Asking for a file where a directory exists reports false, not an error.
                case 0:
                    // Validate file path
                    PropertyException.ThrowIfNull(ServerFilePath, nameof(ServerFilePath));

                    // Prepare path
                    string serverFilePath = PreparePath(ServerFilePath, true);
                    
                    // Check if there is a file at the specified absolute server path
                    PathExistence = Connection.FileExists(serverFilePath);
                    
                    // A missing path leaves PathExistence false rather than throwing.
                    break;
                
                // Asking for a directory where a file exists reports false, not an error.
                case 1:
                    // Validate directory path
                    PropertyException.ThrowIfNull(ServerDirectoryPath, nameof(ServerDirectoryPath));

                    // Prepare path
                    string serverDirectoryPath = PreparePath(ServerDirectoryPath, true);
                    
                    // Check if there is a directory at the specified absolute server path
                    PathExistence = Connection.DirectoryExists(serverDirectoryPath);
                    
                    // Each case assigns PathExistence, so no earlier result carries over from a
                    // previous run.
                    break;
                
                // Any other option ID, including null, is rejected.
                default:
                    // The throw happens after CheckConnection, so the connection check has already
                    // run.
                    throw new System.ArgumentOutOfRangeException(nameof(optionID));
            }
        }

        /// <summary>
        /// Builds the representation for the UI.
        /// </summary>
        /// <param name="optionID">The ID of the selected option.</param>
        /// <returns>The representation string.</returns>
        public override string GetRepresentation(int? optionID)
        {
            // The option IDs here must match those used in Execute and in the option list
            // attributes.
            switch (optionID)
            {
                case 0:
                    return Resources.PathExists_Options0_Representation;
                case 1:
                    return Resources.PathExists_Options1_Representation;
                // A null or unknown option ID throws instead of showing an empty representation.
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(optionID));
            }
        }
    }
}
