/*
 * Gathers diagnostic files from several folders into one zip archive. AddDirectory only stores a
 * source folder, an archive subfolder, a file mask and an optional count. Nothing is read from
 * disk until SaveAsZip, which goes through the stored records in the order they were added. For
 * each record it resolves the matching files through the injected file system and writes each file
 * as an archive entry. A file that cannot be added is skipped, so one unreadable file does not
 * stop the rest of the archive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.IO.Compression;
using VALVINOR.Extensions;

namespace VALVINOR.Diagnostic;

public sealed class DiagnosticSaver
{
    private readonly IFileSystem _fileSystem;

    /// <summary>
    /// Registrations in call order; SaveAsZip is the only reader, so files created after
    /// AddDirectory but before SaveAsZip are still picked up.
    /// </summary>
    private readonly List<DirectoryRecordDetails> _records = new();

    public DiagnosticSaver(string savePath, IFileSystem fileSystem)
    {
        ArgumentException.ThrowIfNullOrEmpty(savePath);
        ArgumentNullException.ThrowIfNull(fileSystem);

        SavesPath = savePath;
        _fileSystem = fileSystem;
    }

    public DiagnosticSaver(string savePath) : this(savePath, new FileSystem())
    {
    }

    public string SavesPath { get; init; }

    /// <summary>
    /// An empty destination puts entries at the archive root, keeping their path relative to the
    /// directory. The mask is matched in all subfolders. When limit is set, only that many newest
    /// files (by last write time) are kept; null keeps all matches.
    /// </summary>
    public void AddDirectory(string directory, string destination = "", string mask = "*", int? limit = null)
    {
        ArgumentException.ThrowIfNullOrEmpty(directory);

        _records.Add(new DirectoryRecordDetails(directory, destination, mask, limit));
    }

    public void SaveAsZip()
    {
        // Create mode makes a new file, so an existing file at SavesPath makes this throw.
        // Disposing the archive at the end of the method finishes writing it.
        using var archive = ZipFile.Open(SavesPath, ZipArchiveMode.Create);

        foreach (var record in _records)
        {
            var fileEntryMap = CreateFileEntryMap(record);

            foreach (var fileEntry in fileEntryMap)
            {
                try
                {
                    archive.CreateEntryFromFile(fileEntry.Key, fileEntry.Value);
                }
                catch
                {
                    // ignored
                }
            }
        }
    }

    /// <summary>
    /// Maps each source file's full path to its entry name. Example: source "C:\logs", file
    /// "C:\logs\sub\a.txt" and destination "Logs\Robot" give the entry "Logs\Robot\sub\a.txt"; with
    /// an empty destination the entry is "sub\a.txt".
    /// </summary>
    private Dictionary<string, string> CreateFileEntryMap(DirectoryRecordDetails record)
    {
        ArgumentNullException.ThrowIfNull(record);

        var fileEntryMap = new Dictionary<string, string>();

        var sourceDirectory = record.SourceDirectory;

        var fileNames = _fileSystem.Directory
            .GetLatestFilesWithMask(sourceDirectory, record.Mask, record.Limit);

        foreach (var fileName in fileNames)
        {
            var entryName = Path.GetRelativePath(sourceDirectory, fileName);

            if (!string.IsNullOrWhiteSpace(record.DestinationDirectory))
            {
                entryName = Path.Combine(record.DestinationDirectory, entryName);
            }

            fileEntryMap.Add(fileName, entryName);
        }

        return fileEntryMap;
    }

    private class DirectoryRecordDetails
    {
        public DirectoryRecordDetails(string sourceDirectory, string destinationDirectory, string mask = "*",
            int? limit = null)
        {
            SourceDirectory = sourceDirectory ?? throw new ArgumentNullException(nameof(sourceDirectory));
            DestinationDirectory = destinationDirectory;
            Mask = mask;
            Limit = limit;
        }

        public string SourceDirectory { get; }

        public string DestinationDirectory { get; }

        public string Mask { get; }

        public int? Limit { get; }
    }
}
