using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace VALVINOR.Remote;

/// <summary>
/// Reads one framed object from a stream.
/// </summary>
public interface IObjectReader
{
    Task<object?> ReadObjectAsync(Stream stream, CancellationToken cancellationToken = default);
}
