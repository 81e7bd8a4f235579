namespace WebMessagingHost;

/// <summary>
/// What a robot instance sends on its socket, as JSON with these property names. Data is base64:
/// the request JSON for Data, the freeze time in milliseconds for WaitNewConnection.
/// </summary>
public sealed class WebHostSocketMessage
{
    public string InstanceId { get; set; }

    public WebHostMessageType MessageType { get; set; }

    public string Data { get; set; }
}

public enum WebHostMessageType
{
    ClientBinding,
    Data,
    WaitNewConnection,
}
