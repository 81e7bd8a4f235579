using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VALVINOR.Remote.Commands;
using VALVINOR.Remote.IO;

namespace VALVINOR.Remote.Client
{
    /// <summary>
    /// For a remote side that sends pings while it works: pings are skipped, and a remote side that
    /// sends nothing for <see cref="PingTimeout"/> is taken for gone instead of being waited on forever.
    /// </summary>
    public sealed class PingingRemoteClient : RemoteClient
    {
        private static readonly TimeSpan PingTimeout = TimeSpan.FromSeconds(30);

        public PingingRemoteClient(IRemoteStreamFactory streamFactory, IObjectReader reader, IObjectWriter writer)
            : base(streamFactory, reader, writer)
        {
        }

        protected override async Task<RemoteMessage> ReadResponseAsync(Stream stream, CancellationToken cancellationToken)
        {
            while (true)
            {
                using var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                timeout.CancelAfter(PingTimeout);
                RemoteMessage message;
                try
                {
                    message = await base.ReadResponseAsync(stream, timeout.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
                {
                    throw new TimeoutException($"The remote side sent nothing for {PingTimeout.TotalSeconds} seconds.");
                }

                if (message is not PingMessage)
                {
                    return message;
                }
            }
        }
    }
}
