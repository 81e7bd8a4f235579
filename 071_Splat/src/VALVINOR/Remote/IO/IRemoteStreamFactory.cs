using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace VALVINOR.Remote.IO
{
    /// <summary>
    /// Opens a new two-way stream to the remote side; the caller disposes it.
    /// </summary>
    public interface IRemoteStreamFactory
    {
        Task<Stream> CreateStreamAsync(CancellationToken cancellationToken);
    }
}
