/*
 * Runs one full diagnostics collection into a zip file. It picks the collector for the current
 * operating system and lets it register folders and write generated logs into its own temporary
 * folder. It then zips everything and deletes that temporary folder.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Runtime.Versioning;

namespace VALVINOR.Diagnostic;

public static class DiagnosticsCollectionManager
{
    /// <summary>
    /// Puts the archive in the user profile folder, named from the prefix and the local time to the
    /// second, e.g. "Studio_&lt;yyyyMMdd&gt;_&lt;HHmmss&gt;.zip".
    /// </summary>
    public static string GetUniqueName(string prefixSaveFileName = "Studio")
    {
        var saveDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        var saveFileName = $"{prefixSaveFileName}_{DateTime.Now:yyyyMMdd_HHmmss}.zip";

        return Path.Combine(saveDirectory, saveFileName);
    }

    public static void CollectDiagnostics(string savePath)
    {
        CollectDiagnostics(savePath, new FileSystem());
    }

    public static void CollectDiagnostics(string savePath, IFileSystem fileSystem)
    {
        ArgumentException.ThrowIfNullOrEmpty(savePath);

        var saver = new DiagnosticSaver(savePath, fileSystem);
        string tempFilePath;

        // Only Windows and Linux are handled; any other system throws here, before any archive is
        // created.
        if (OperatingSystem.IsWindows())
        {
            var collector = new WindowsDiagnosticsCollector();
            collector.CollectDiagnostics(saver);

            tempFilePath = collector.TempFilePath;
        }
        else if (OperatingSystem.IsLinux())
        {
            var collector = new LinuxDiagnosticsCollector();
            collector.CollectDiagnostics(saver);

            tempFilePath = collector.TempFilePath;
        }
        else
        {
            throw new PlatformNotSupportedException();
        }

        // Must come after the collector and before the delete: registered folders are only read
        // now, so deleting the temporary folder first would leave the generated logs out of the
        // archive.
        saver.SaveAsZip();

        if (fileSystem.Directory.Exists(tempFilePath))
        {
            fileSystem.Directory.Delete(tempFilePath, true);
        }
    }
}
