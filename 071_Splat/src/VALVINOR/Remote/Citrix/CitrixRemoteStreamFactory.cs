using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Citrix.Ica;
using VALVINOR.Remote.IO;

namespace VALVINOR.Remote.Citrix
{
    /// <summary>
    /// Opens the ICA virtual channel to the robot's host inside the Citrix session.
    /// </summary>
    public sealed class CitrixRemoteStreamFactory : IRemoteStreamFactory
    {
        /// <summary>
        /// ICA virtual channel names are at most 7 characters.
        /// </summary>
        public const string ChannelName = "EVVRPA";

        public Task<Stream> CreateStreamAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Task.Run(() => IcaVirtualChannel.Open(ChannelName), cancellationToken);
        }
    }
}
