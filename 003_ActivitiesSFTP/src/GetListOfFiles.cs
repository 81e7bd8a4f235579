/*
 * Lists the names of the regular files in one remote folder and hands them back through the
 * FileNames output. It first checks that the folder path and the client are set and that the
 * client is connected. The server listing is then filtered to regular files and reduced to bare
 * names.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using VALVINOR.Core.Attributes;
using VALVINOR.Extensions;
using Splat;

namespace Activities.SFTP
{
    [LocalizableScreenName("GetListOfFiles_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("GetListOfFiles_Description", typeof(Properties.Resources))]
    [LocalizableRepresentation("GetListOfFiles_Representation", typeof(Properties.Resources))]
    [PathIndex(170, 20)]
    public class GetListOfFiles : SFTPBaseActivity
    {
        public GetListOfFiles() : this(null) { }
        public GetListOfFiles(IFileSystem fileSystem) : base(fileSystem) { }

        [LocalizableScreenName("GetListOfFiles_RemoteDirectory_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("GetListOfFiles_RemoteDirectory_Description", typeof(Properties.Resources))]
        [IsRequired]
        public string RemoteDirectory { get; set; }

        [LocalizableScreenName("GetListOfFiles_FileNames_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("GetListOfFiles_FileNames_Description", typeof(Properties.Resources))]
        [IsOut]
        public List<string>? FileNames { get; set; }

        public override void Execute(int? optionID)
        {
            VALVINOR.PropertyException.ThrowIfNull(RemoteDirectory);
            VALVINOR.PropertyException.ThrowIfNull(Connection);
            
            Connection.ThrowIfDisconnected();

            // Only regular files are kept; the current and parent entries and subfolders are left out.
            var listDirectory = Connection.ListDirectory(RemoteDirectory);
            // Name holds only the entry's own name, not its folder, so /in/a.txt and /in/b.txt
            // give ["a.txt", "b.txt"]. An empty folder yields an empty list. Each run replaces the
            // previous list rather than adding to it.
            FileNames = listDirectory.Where(x => x.IsRegularFile).Select(x => x.Name).ToList();

        }
    }
}
