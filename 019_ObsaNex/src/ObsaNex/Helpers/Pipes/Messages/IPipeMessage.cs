using System;

namespace ObsaNex.Helpers.Pipes.Messages;

/// <summary>
/// Anything sent through a pipe manager; the id pairs a message with its acknowledgement.
/// </summary>
public interface IPipeMessage
{
    Guid Id { get; }
}

/// <summary>
/// A message that carries a payload for the peer's MessageReceived subscribers.
/// </summary>
public interface IDataMessage : IPipeMessage
{
    object PipeData { get; }
}

/// <summary>
/// A command the peer runs against its own pipe manager before answering with a completion.
/// </summary>
public interface IExecutedMessage : IPipeMessage
{
    void Execute(Managers.IPipeManager pipeManager);
}

/// <summary>
/// The answer to an executed message, carrying the message as the peer left it.
/// </summary>
public interface ICompletedMessage : IPipeMessage
{
    IExecutedMessage UpdatedMessage { get; }
}

/// <summary>
/// Announces an instance to the host on the echo pipe.
/// </summary>
public interface IHandshakeMessage : IPipeMessage
{
    string InstanceId { get; }
}
