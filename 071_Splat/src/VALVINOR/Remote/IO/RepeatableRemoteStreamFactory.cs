using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace VALVINOR.Remote.IO
{
    /// <summary>
    /// Opens the inner factory's stream, trying again a few times while it fails (the remote side may be
    /// starting or the channel busy); the last failure is rethrown.
    /// </summary>
    public sealed class RepeatableRemoteStreamFactory : IRemoteStreamFactory
    {
        private const int Attempts = 3;
        private static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(1);

        private readonly IRemoteStreamFactory _factory;

        public RepeatableRemoteStreamFactory(IRemoteStreamFactory factory)
        {
            _factory = factory ?? throw new ArgumentNullException(nameof(factory));
        }

        public async Task<Stream> CreateStreamAsync(CancellationToken cancellationToken)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    return await _factory.CreateStreamAsync(cancellationToken).ConfigureAwait(false);
                }
                catch (Exception e) when (attempt < Attempts && e is not OperationCanceledException)
                {
                    await Task.Delay(RetryDelay, cancellationToken).ConfigureAwait(false);
                }
            }
        }
    }
}
