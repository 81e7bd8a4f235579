namespace Agent.Rdp;

/// <summary>
/// Settings of FreeRDP's own client (wfreerdp), read by the Agent from the "WFreerdpConnectionOptions"
/// section of appsettings.json.
/// </summary>
public class WFreerdpConnectionOptions
{
    /// <summary>Further FreeRDP command-line arguments, added after the connection's own.</summary>
    public List<string> Arguments { get; set; } = new();
}
