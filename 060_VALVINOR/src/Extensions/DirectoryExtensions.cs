/*
 * Lists files under a folder through the file system abstraction, optionally keeping only the
 * newest few.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;

namespace VALVINOR.Extensions;

public static class DirectoryExtensions
{
    /// <summary>
    /// Returns full paths matching the mask in all subfolders, or an empty list if the folder does
    /// not exist. With a limit, files are sorted by last write time, newest first, e.g. limit 3
    /// over five files keeps the three newest; without a limit, enumeration order is kept.
    /// </summary>
    public static List<string> GetLatestFilesWithMask(
        this IDirectory directory,
        string directoryPath,
        string mask,
        int? limit = null)
    {
        var fileInfoFactory = directory.FileSystem.FileInfo;

        if (!directory.Exists(directoryPath))
        {
            return new List<string>();
        }

        var files = directory
            .EnumerateFiles(directoryPath, mask, SearchOption.AllDirectories)
            .Select(f => fileInfoFactory.New(f));

        if (limit != null)
        {
            files = files
                .OrderByDescending(f => f.LastWriteTime)
                .Take(limit.Value);
        }

        return files.Select(x => x.FullName).ToList();
    }
}
