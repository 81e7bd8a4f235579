using System;
using System.Runtime.Serialization;

namespace ObsaNex.Helpers.Pipes.Messages.DataContract;

[DataContract]
public class PipeMessage : IPipeMessage
{
    public PipeMessage() : this(Guid.NewGuid())
    {
    }

    public PipeMessage(Guid id) => Id = id;

    [DataMember]
    public Guid Id { get; set; }
}

[DataContract]
public sealed class PingMessage : PipeMessage
{
    public static PingMessage Default { get; } = new();
}

[DataContract]
public sealed class PongMessage : PipeMessage
{
    public static PongMessage Default { get; } = new();
}

[DataContract]
public sealed class DataMessage : PipeMessage, IDataMessage
{
    public DataMessage(object pipeData) => PipeData = pipeData;

    [DataMember]
    public object PipeData { get; set; }
}

/// <summary>
/// Acknowledges a data message; only the id of the acknowledged message travels back.
/// </summary>
[DataContract]
public sealed class DataReceivedMessage : PipeMessage
{
    public DataReceivedMessage(IPipeMessage previousMessage) => PreviousMessage = new PipeMessage(previousMessage.Id);

    [DataMember]
    public PipeMessage PreviousMessage { get; set; }
}

[DataContract]
public sealed class CompletedMessage : PipeMessage, ICompletedMessage
{
    public CompletedMessage(IExecutedMessage updatedMessage) => UpdatedMessage = updatedMessage;

    [DataMember]
    public IExecutedMessage UpdatedMessage { get; set; }
}

[DataContract]
public sealed class HandshakeMessage : PipeMessage, IHandshakeMessage
{
    [DataMember]
    public string InstanceId { get; set; }
}

/// <summary>
/// A service text for the web host, e.g. "change:oldId:newId".
/// </summary>
[DataContract]
public sealed class WebHostMessage : PipeMessage
{
    public WebHostMessage(string message) => Message = message;

    [DataMember]
    public string Message { get; set; }
}

/// <summary>
/// A JSON text as a payload of its own type.
/// </summary>
[DataContract]
public sealed class JsonData
{
    [DataMember]
    public string Json { get; set; }
}
