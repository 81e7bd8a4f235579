using System;
using System.Collections.Generic;
using System.IO;

namespace ObsaNex.Helpers;

public static class DirectoryHelper
{
    public static IEnumerable<DirectoryInfo> EnumerateToRoot(this DirectoryInfo directory)
    {
        if (directory == null)
        {
            throw new ArgumentNullException(nameof(directory));
        }

        var currentDirectory = directory;
        while (currentDirectory != null)
        {
            yield return currentDirectory;
            currentDirectory = currentDirectory.Parent;
        }
    }
}
