/*
 * Attaches one file, or every top-level file in a folder, to an Outlook mail item, turning each
 * path into an absolute path before adding it.
 */
using System.IO;
using NetOffice.OutlookApi;

namespace Activities.Office.Outlook.Helpers
{
    internal static class MailItemHelper
    {
        internal static void AddAttachment(MailItem mailItem, string fileOrDirPath)
        {
            // A path that names neither an existing file nor an existing folder adds nothing and
            // raises no error.
            if(File.Exists(fileOrDirPath))
            {
                mailItem.Attachments.Add(System.IO.Path.GetFullPath(fileOrDirPath));
            }
            else if(Directory.Exists(fileOrDirPath))
            {
                // Adds only the folder's top-level files, not subfolders, each as a full
                // path.
                foreach(var filePath in Directory.EnumerateFiles(fileOrDirPath))
                {
                    mailItem.Attachments.Add(System.IO.Path.GetFullPath(filePath));
                }
            }
        }
    }
}
