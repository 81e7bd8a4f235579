using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VALVINOR.Remote.Commands;
using VALVINOR.Remote.IO;

namespace VALVINOR.Remote.Client
{
    /// <summary>
    /// Opens a stream for each request, writes the request frame and reads the answer frame.
    /// </summary>
    public class RemoteClient : IRemoteClient
    {
        private readonly IRemoteStreamFactory _streamFactory;
        private readonly IObjectWriter _writer;

        public RemoteClient(IRemoteStreamFactory streamFactory, IObjectReader reader, IObjectWriter writer)
        {
            _streamFactory = streamFactory ?? throw new ArgumentNullException(nameof(streamFactory));
            Reader = reader ?? throw new ArgumentNullException(nameof(reader));
            _writer = writer ?? throw new ArgumentNullException(nameof(writer));
        }

        protected IObjectReader Reader { get; }

        public async Task<RemoteMessage> SendAsync(RemoteMessage request, CancellationToken cancellationToken)
        {
            var stream = await _streamFactory.CreateStreamAsync(cancellationToken).ConfigureAwait(false);
            await using (stream.ConfigureAwait(false))
            {
                await _writer.WriteObjectAsync(stream, request, request.GetType(), cancellationToken).ConfigureAwait(false);
                await stream.FlushAsync(cancellationToken).ConfigureAwait(false);
                return await ReadResponseAsync(stream, cancellationToken).ConfigureAwait(false);
            }
        }

        protected virtual async Task<RemoteMessage> ReadResponseAsync(Stream stream, CancellationToken cancellationToken) =>
            await Reader.ReadObjectAsync(stream, cancellationToken).ConfigureAwait(false) as RemoteMessage
            ?? throw new InvalidDataException("The remote side did not answer with a message.");
    }
}
