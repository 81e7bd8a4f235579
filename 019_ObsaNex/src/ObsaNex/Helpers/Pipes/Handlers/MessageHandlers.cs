using System;
using ObsaNex.Helpers.Pipes.Managers.Monitors;
using ObsaNex.Helpers.Pipes.Messages;
using ObsaNex.Helpers.Pipes.Messages.DataContract;

namespace ObsaNex.Helpers.Pipes.Handlers;

/// <summary>
/// Handle returns true when no later handler may see the message.
/// </summary>
public interface IMessageHandler
{
    bool CanHandle(IPipeMessage message);

    bool Handle(IPipeMessage message);
}

public class CustomMessageHandler<T> : IMessageHandler
{
    private readonly Action<T> _action;
    private readonly bool _isFinal;

    public CustomMessageHandler(Action<T> action, bool isFinal)
    {
        _action = action;
        _isFinal = isFinal;
    }

    public bool CanHandle(IPipeMessage message) => message is T;

    public bool Handle(IPipeMessage message)
    {
        _action((T)message);
        return _isFinal;
    }

    public override string ToString() => $"{nameof(CustomMessageHandler<T>)}<{typeof(T).Name}>";
}

public sealed class PingMessageHandler : CustomMessageHandler<PingMessage>
{
    public PingMessageHandler(Action<PingMessage> answer) : base(answer, true)
    {
    }
}

/// <summary>
/// A pong only proves the link is alive; receiving it already restarted the idle timer.
/// </summary>
public sealed class PongMessageHandler : CustomMessageHandler<PongMessage>
{
    public PongMessageHandler() : base(_ => { }, true)
    {
    }
}

/// <summary>
/// Completes the monitor of the executed message the completion answers.
/// </summary>
public sealed class CompletedMessageHandler : IMessageHandler
{
    private readonly Func<Guid, ExecutedMessageMonitor> _getMonitor;

    public CompletedMessageHandler(Func<Guid, ExecutedMessageMonitor> getMonitor) => _getMonitor = getMonitor;

    public bool CanHandle(IPipeMessage message) => message is ICompletedMessage;

    public bool Handle(IPipeMessage message)
    {
        var completed = (ICompletedMessage)message;
        var monitor = _getMonitor(completed.UpdatedMessage.Id);
        if (monitor != null)
        {
            monitor.ReturnedMessage = completed;
            monitor.IsCompleted.TrySetResult(true);
        }

        return true;
    }
}
