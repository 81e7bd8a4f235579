/*
 * Removes a file or folder on the SFTP server. With ForceDelete off, the path gets a single server
 * Delete call. With it on, the path is treated as a directory, emptied from the bottom up and then
 * removed. Both routes first check that the path and client are set and that the client is
 * connected.
 */
using System.IO.Abstractions;
using VALVINOR.Core.Attributes;
using VALVINOR.Extensions;
using Renci.SshNet.Sftp;
using Splat;

namespace Activities.SFTP
{
    [LocalizableScreenName("DeleteFolderOrPath_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("DeleteFolderOrPath_Description", typeof(Properties.Resources))]
    [LocalizableRepresentation("DeleteFolderOrPath_Representation", typeof(Properties.Resources))]
    [PathIndex(170, 60)]
    public class DeleteFolderOrPath : SFTPBaseActivity
    {
        public DeleteFolderOrPath() : this(null) { }
        public DeleteFolderOrPath(IFileSystem fileSystem) : base(fileSystem) { }

        [LocalizableScreenName("DeleteFolderOrPath_RemoteDirectory_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("DeleteFolderOrPath_RemoteDirectory_Description", typeof(Properties.Resources))]
        [IsRequired]
        public string RemotePath { get; set; }

        [LocalizableScreenName("DeleteFolderOrPath_ForceDelete_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("DeleteFolderOrPath_ForceDelete_Description", typeof(Properties.Resources))]
        [IsRequired]
        public bool ForceDelete { get; set; }

        public override void Execute(int? optionID)
        {
            VALVINOR.PropertyException.ThrowIfNull(RemotePath);
            VALVINOR.PropertyException.ThrowIfNull(Connection);

            Connection.ThrowIfDisconnected();
            // Force mode assumes the path is a directory, because it starts by listing it.
            if (ForceDelete)
            {
                DeleteNonEmptyDirectory(RemotePath);
                return;
            }
            Connection.Delete(RemotePath);
        }

        private void DeleteNonEmptyDirectory(string path)
        {
            var files = Connection.ListDirectory(path);

            foreach (var file in files)
            {
                // A listing includes entries for the folder itself and for its parent. Recursing
                // into them would loop on the same folder or climb out of the target, so both are
                // skipped.
                if (file.Name is ("." or ".."))
                    continue;

                if (file.IsDirectory)
                {
                    DeleteNonEmptyDirectory(file.FullName);
                }
                else
                {
                    Connection.DeleteFile(file.FullName);
                }
            }

            // This runs only after every child has been removed, so the directory is empty when it
            // is deleted. For /a holding /a/b/x.txt the order is x.txt, then /a/b, then /a.
            Connection.DeleteDirectory(path);
        }
    }
}
