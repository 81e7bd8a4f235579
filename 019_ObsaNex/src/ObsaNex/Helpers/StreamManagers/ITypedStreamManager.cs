using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ObsaNex.Helpers.StreamManagers;

/// <summary>
/// Reads and writes typed objects on a pair of bound streams.
/// </summary>
public interface ITypedStreamManager
{
    Task WriteAsync<T>(T obj, CancellationToken cancellationToken = default);

    /// <summary>
    /// A null stream reads from the bound read stream.
    /// </summary>
    Task<object> ReadAsync(Stream stream, CancellationToken cancellationToken = default);

    void BindToStreams(Stream readStream, Stream writeStream);
}
