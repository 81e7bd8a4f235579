/*
 * Describes a file dialog request: a file name, a DialogArgsFileType, and filter entries that each
 * pair a filter name with a list of extensions.
 */
using System.Collections.Generic;
using Runner.Core.Contacts.Tasks;

namespace Runner.Core.Arguments;

public class OpenFileDialogFilter
{
    public string FilterName;
    public List<string> Extensions;

    public OpenFileDialogFilter()
    {
        // The extension list starts empty, not null, so callers can add to it or iterate it
        // without a null check.
        Extensions = new List<string>();
    }
}

public enum DialogArgsFileType
{
    EvvivioProject,
    Image,
    OpenFile,
    OpenImageFile,
    Folder,
    Png,
    Icon
}

public class FileDialogArgs
{
    public string FileName { get; set; }
    public DialogArgsFileType FileType { get; set; }
    public List<OpenFileDialogFilter> Filters { get; set; }

    public FileDialogArgs()
    {
        // Filters starts as an empty list for the same reason: adding or iterating needs no null
        // check.
        Filters = new List<OpenFileDialogFilter>();
    }
}
