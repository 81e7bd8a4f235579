/*
 * Writes a named file into an archive under an entry name asynchronously, and can be disposed
 * either synchronously or asynchronously.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VALVINOR.IO.Compression
{
    public interface IArchiveWriter : IDisposable, IAsyncDisposable
    {
        ValueTask WriteEntryAsync(
            string fileName,
            string entryName,
            CancellationToken cancellationToken = default);
    }
}
