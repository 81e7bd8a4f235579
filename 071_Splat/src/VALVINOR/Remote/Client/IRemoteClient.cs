using System.Threading;
using System.Threading.Tasks;
using VALVINOR.Remote.Commands;

namespace VALVINOR.Remote.Client
{
    /// <summary>
    /// Sends one request to the remote side and returns its answer.
    /// </summary>
    public interface IRemoteClient
    {
        Task<RemoteMessage> SendAsync(RemoteMessage request, CancellationToken cancellationToken);
    }
}
