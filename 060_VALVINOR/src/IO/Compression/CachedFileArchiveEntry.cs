/*
 * Serves an archive entry from a byte array kept in memory: each Open call wraps that same array
 * in a new MemoryStream at position zero, and a null array makes Open throw.
 */
using System;
using System.IO;

namespace VALVINOR.IO.Compression;

internal sealed class CachedFileArchiveEntry : FileArchiveEntry
{
    internal CachedFileArchiveEntry(string localPath, byte[] dataBuffer)
    {
        LocalPath = localPath;
        _dataBuffer = dataBuffer;
    }

    public override string LocalPath { get; }

    public override Stream Open()
    {
        if (_dataBuffer is null)
        {
            throw new InvalidOperationException();
        }

        return new MemoryStream(_dataBuffer);
    }

    private readonly byte[]? _dataBuffer;
}
