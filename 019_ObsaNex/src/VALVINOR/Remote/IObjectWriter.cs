using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace VALVINOR.Remote;

/// <summary>
/// Writes one framed object to a stream.
/// </summary>
public interface IObjectWriter
{
    Task WriteObjectAsync(Stream stream, object obj, Type type, CancellationToken cancellationToken = default);
}
