namespace ObsaNex.MasterConnection;

/// <summary>
/// Settings for a hub connection to Master. The defaults keep SignalR's rule that the server timeout
/// is at least twice the keep-alive interval.
/// </summary>
public class HubConnectionOptions
{
    /// <summary>
    /// Connect with WebSockets only and skip negotiation.
    /// </summary>
    public bool UseWebSockets { get; set; }
    public TimeSpan ServerTimeout { get; set; } = TimeSpan.FromSeconds(50);
    public TimeSpan KeepAliveInterval { get; set; } = TimeSpan.FromSeconds(25);
}
