using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VALVINOR.Remote.Commands;

namespace VALVINOR.Remote.Client
{
    /// <summary>
    /// Asks the remote side its version once, then sends everything through the client of the highest
    /// version that is not above it.
    /// </summary>
    public sealed class HandshakeRemoteClient : IRemoteClient
    {
        private readonly KeyValuePair<Version, IRemoteClient>[] _clients;
        private readonly SemaphoreSlim _handshakeLock = new(1, 1);
        private IRemoteClient _client;

        public HandshakeRemoteClient(Dictionary<Version, IRemoteClient> versionToClient)
        {
            if (versionToClient == null || versionToClient.Count == 0)
            {
                throw new ArgumentException("At least one client is needed.", nameof(versionToClient));
            }

            _clients = versionToClient.OrderBy(p => p.Key).ToArray();
        }

        public async Task<RemoteMessage> SendAsync(RemoteMessage request, CancellationToken cancellationToken)
        {
            var client = _client ?? await HandshakeAsync(cancellationToken).ConfigureAwait(false);
            return await client.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }

        private async Task<IRemoteClient> HandshakeAsync(CancellationToken cancellationToken)
        {
            await _handshakeLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                if (_client != null)
                {
                    return _client;
                }

                // The oldest client writes what every remote side reads; a remote side older than the
                // handshake answers it with an error, which means version 0.0.
                var response = await _clients[0].Value
                    .SendAsync(new HandshakeRequest { ClientVersion = _clients[^1].Key }, cancellationToken)
                    .ConfigureAwait(false);
                var remoteVersion = (response as HandshakeResponse)?.ServerVersion ?? new Version(0, 0);
                return _client = _clients.LastOrDefault(p => p.Key <= remoteVersion).Value
                    ?? throw new NotSupportedException($"No client speaks the remote version {remoteVersion}.");
            }
            finally
            {
                _handshakeLock.Release();
            }
        }
    }
}
