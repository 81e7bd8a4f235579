using System.IO;

namespace VALVINOR.IO.Compression;

/// <summary>
/// A file inside a <see cref="FileArchive"/>.
/// </summary>
public abstract class FileArchiveEntry
{
    /// <summary>
    /// Path of the file relative to the archive root, with the platform's directory separator.
    /// </summary>
    public abstract string LocalPath { get; }

    /// <summary>
    /// Opens the file's content for reading.
    /// </summary>
    public abstract Stream Open();
}
