using System;
using System.Threading;
using System.Threading.Tasks;
using ObsaNex.Helpers.Pipes.Managers.Events;
using ObsaNex.Helpers.Pipes.Messages;
using ObsaNex.Helpers.Pipes.Messages.DataContract;

namespace ObsaNex.Helpers.Pipes.Managers;

/// <summary>
/// Duplex messaging over a pair of one-way pipes, or a one-shot echo handshake.
/// </summary>
public interface IPipeManager
{
    event EventHandler<PipeDataEventArgs> MessageReceived;

    Task ConnectAsync(CancellationToken cancellationToken = default);

    Task SendAsync(IPipeMessage message);

    Task SendEchoMessageAsync(HandshakeMessage message, CancellationToken cancellationToken);
}
