using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VALVINOR.Core;
using VALVINOR.Remote.Client;
using VALVINOR.Remote.Commands;

namespace VALVINOR.Remote.Citrix
{
    /// <summary>
    /// Runs an activity in the Citrix session: sends it, and returns the activity sent back with its
    /// results; a failure there is thrown here with the remote message.
    /// </summary>
    public sealed class CitrixRemoteRuntimer : IRemoteRuntimer
    {
        private readonly IRemoteClient _client;
        private readonly RemoteMessageFactory _messageFactory;

        public CitrixRemoteRuntimer(IRemoteClient client, RemoteMessageFactory messageFactory)
        {
            _client = client ?? throw new ArgumentNullException(nameof(client));
            _messageFactory = messageFactory ?? throw new ArgumentNullException(nameof(messageFactory));
        }

        public async Task<Activity> ExecuteActivityRemotelyAsync(Activity activity, int? selectedOption, CancellationToken cancellationToken)
        {
            var request = _messageFactory.CreateExecuteActivityRequest(activity, selectedOption);
            var response = await _client.SendAsync(request, cancellationToken).ConfigureAwait(false);
            return response switch
            {
                ExecuteActivityResponse result => result.Activity,
                RemoteErrorResponse error => throw new RemoteExecutionException(error.Message),
                _ => throw new InvalidDataException($"Unexpected remote response '{response?.GetType()}'."),
            };
        }
    }

    /// <summary>
    /// An activity failed in the remote session; the message is the remote one.
    /// </summary>
    public sealed class RemoteExecutionException : Exception
    {
        public RemoteExecutionException(string message) : base(message)
        {
        }
    }
}
