using System.Collections.Generic;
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
    /// The <see cref="GetElementsList"/> activity gets the list of files and subdirectories contained in the directory, at a specified path, on an FTP server.
    /// </summary>

    [LocalizableScreenName("GetElementsList_ScreenName", typeof(Resources))]
    [LocalizableDescription("GetElementsList_Description", typeof(Resources))]
    [LocalizableRepresentation("GetElementsList_Representation", typeof(Resources))]
    [Image(typeof(GetElementsList), "Activities.FTP2.Icons.get_elements_list_icon.png")]
    [PathIndex(170, 40)]
    public class GetElementsList : FTP2BaseActivity
    {
        /// <summary>
        /// The null file system is passed through to the base, as in the other activities.
        /// </summary>
        public GetElementsList() : this(null)
        {
        }

        /// <summary>
        /// The file system is passed to the base; this activity itself reads only from the server.
        /// </summary>
        public GetElementsList(IFileSystem fileSystem) : base(fileSystem)
        {
        }

        /// <summary>
        /// The path of the directory from where the list of elements will be obtained. The path is relative to the base directory of the connection.
        /// </summary>

        [LocalizableScreenName("ServerDirectoryPath_ScreenName", typeof(Resources))]
        [LocalizableDescription("ServerDirectoryPath_Description", typeof(Resources))]
        [IsRequired(true)]
        public string ServerDirectoryPath { get; set; }

        /// <summary>
        /// Contains the list of names of the files and subdirectories contained in the specified server directory.
        /// </summary>

        [LocalizableScreenName("DirectoryItemsList_ScreenName", typeof(Resources))]
        [LocalizableDescription("DirectoryItemsList_Description", typeof(Resources))]
        [IsOut(true, false)]
        public List<string> ItemsList { get; set; }

        /// <summary>
        /// The output holds bare names, not full paths, with files and subdirectories mixed and in
        /// the order the server listed them. An empty directory gives an empty list, not null.
        /// </summary>
        public override void Execute(int? optionID)
        {
            // Validate properties
            PropertyException.ThrowIfNull(ServerDirectoryPath, nameof(ServerDirectoryPath));

            // Ensure that the connection to the server is opened
            CheckConnection();

            // Get the absolute path of the directory, from where the list of its elements will be obtained
            string serverPath = PreparePath(ServerDirectoryPath, true);

            // Make sure that the specified path directs to a directory on the server
            CheckServerDirectory(serverPath);

            // Returns a list of items in a directory.
            FtpListItem[] listItems = Connection.GetListing(serverPath);

            // Extract the names of the items from the items list and transform it into a list
            ItemsList = listItems.Select(i => i.Name).ToList();
        }
    }
}
