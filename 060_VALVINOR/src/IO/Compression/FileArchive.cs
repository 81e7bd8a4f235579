using System;
using System.Collections.Generic;
using System.Formats.Tar;
using System.IO;
using System.IO.Compression;
using VALVINOR.Helper;

namespace VALVINOR.IO.Compression;

/// <summary>
/// Reads an archive, a PKZip file or a GZip-compressed tar, fully into memory when created.
/// Zip entry names without the UTF-8 flag are read as CP866, as Russian Windows writes them.
/// </summary>
public sealed class FileArchive : IDisposable
{
    private readonly Stream _stream;
    private readonly bool _leaveOpen;
    private readonly List<FileArchiveEntry> _entries = new();
    private readonly List<string> _directories = new();

    /// <summary>
    /// Reads the archive from the stream's current position; the stream is disposed with the
    /// archive unless leaveOpen is true.
    /// </summary>
    public FileArchive(Stream stream, bool leaveOpen = false)
    {
        ArgumentNullException.ThrowIfNull(stream);

        _stream = stream;
        _leaveOpen = leaveOpen;

        var source = stream.CanSeek ? stream : CopyToMemory(stream);

        switch (DetectFormat(source))
        {
            case ArchiveFormat.PKZip:
                ReadZip(source);
                break;
            case ArchiveFormat.GZip:
                ReadTarGz(source);
                break;
            default:
                throw new NotSupportedException("The archive format is not supported.");
        }
    }

    /// <summary>
    /// Writes every entry under the directory, creating it and the entries' folders as needed.
    /// Without overwrite an existing file makes this throw <see cref="IOException"/>.
    /// </summary>
    public void ExtractToDirectory(string destinationDirectory, bool overwrite = false)
    {
        ArgumentException.ThrowIfNullOrEmpty(destinationDirectory);

        var root = Path.GetFullPath(destinationDirectory);
        Directory.CreateDirectory(root);

        foreach (var directory in _directories)
        {
            Directory.CreateDirectory(GetTargetPath(root, directory));
        }

        foreach (var entry in _entries)
        {
            var targetPath = GetTargetPath(root, entry.LocalPath);
            Directory.CreateDirectory(Path.GetDirectoryName(targetPath)!);

            using var source = entry.Open();
            using var target = new FileStream(targetPath, overwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.Write);
            source.CopyTo(target);
        }
    }

    public void Dispose()
    {
        if (!_leaveOpen)
        {
            _stream.Dispose();
        }
    }

    private static string GetTargetPath(string root, string localPath)
    {
        var targetPath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(Path.Combine(root, localPath)));
        var rootPath = Path.TrimEndingDirectorySeparator(root);

        // An entry named like "../x" would land outside the destination.
        if (targetPath != rootPath && !targetPath.StartsWith(rootPath + Path.DirectorySeparatorChar, StringComparison.Ordinal))
        {
            throw new IOException($"Archive entry '{localPath}' is outside the destination directory.");
        }

        return targetPath;
    }

    private static string ToLocalPath(string entryName)
        => entryName.Replace('\\', '/').Trim('/').Replace('/', Path.DirectorySeparatorChar);

    private static ArchiveFormat DetectFormat(Stream stream)
    {
        var position = stream.Position;
        var header = new byte[4];
        var read = stream.ReadAtLeast(header, header.Length, throwOnEndOfStream: false);
        stream.Position = position;

        if (read >= 4 && header[0] == 'P' && header[1] == 'K')
        {
            return ArchiveFormat.PKZip;
        }

        if (read >= 2 && header[0] == 0x1F && header[1] == 0x8B)
        {
            return ArchiveFormat.GZip;
        }

        return ArchiveFormat.NotSupported;
    }

    private void ReadZip(Stream stream)
    {
        using var zip = new ZipArchive(stream, ZipArchiveMode.Read, leaveOpen: true, CodePageEncodings.CP866);

        foreach (var entry in zip.Entries)
        {
            var localPath = ToLocalPath(entry.FullName);

            if (entry.FullName.EndsWith('/') || entry.FullName.EndsWith('\\'))
            {
                if (localPath.Length > 0)
                {
                    _directories.Add(localPath);
                }

                continue;
            }

            using var content = entry.Open();
            _entries.Add(new CachedFileArchiveEntry(localPath, ReadAll(content)));
        }
    }

    private void ReadTarGz(Stream stream)
    {
        using var gzip = new GZipStream(stream, CompressionMode.Decompress, leaveOpen: true);
        using var tar = new TarReader(gzip);

        while (tar.GetNextEntry() is { } entry)
        {
            var localPath = ToLocalPath(entry.Name);

            if (entry.EntryType == TarEntryType.Directory)
            {
                if (localPath.Length > 0)
                {
                    _directories.Add(localPath);
                }
            }
            else if (entry.EntryType is TarEntryType.RegularFile or TarEntryType.V7RegularFile)
            {
                _entries.Add(new CachedFileArchiveEntry(localPath, entry.DataStream is null ? Array.Empty<byte>() : ReadAll(entry.DataStream)));
            }
        }
    }

    private static byte[] ReadAll(Stream stream)
    {
        using var buffer = new MemoryStream();
        stream.CopyTo(buffer);
        return buffer.ToArray();
    }

    private static MemoryStream CopyToMemory(Stream stream)
    {
        var buffer = new MemoryStream();
        stream.CopyTo(buffer);
        buffer.Position = 0;
        return buffer;
    }
}
