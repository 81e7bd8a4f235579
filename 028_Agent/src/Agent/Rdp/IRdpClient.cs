using System.Diagnostics;
using ObsaNex.Helpers;

namespace Agent.Rdp;

public enum RdpClientKind
{
    /// <summary>The FreeRdpClient program (048).</summary>
    Legacy,

    /// <summary>FreeRDP's own client (wfreerdp, xfreerdp).</summary>
    Modern
}

/// <summary>Where and as whom an RDP client connects.</summary>
public class RdpConnectionOptions
{
    public UserName UserName { get; set; }
    public string Password { get; set; } = "";
    public string Host { get; set; } = "127.0.0.1";
    public int Port { get; set; } = 3389;
    public int DesktopWidth { get; set; }
    public int DesktopHeight { get; set; }
}

/// <summary>An RDP client that holds a user's session open while it runs.</summary>
public interface IRdpClient
{
    /// <summary>Ends when the user's session exists; throws when the client fails first.</summary>
    Task ConnectAsync(RdpConnectionOptions options, CancellationToken cancellationToken = default);

    Task DisconnectAsync();

    Process? Process { get; }
}

public interface IRdpClientFactory
{
    IRdpClient CreateClient();

    void SetRdpClientKind(RdpClientKind kind);
}

/// <summary>A logged-on user's session.</summary>
public interface IUserSession
{
    UserName UserName { get; }

    bool IsActive { get; }

    /// <summary>The RDP client process holding the session, when known.</summary>
    Process? Source { get; set; }
}

/// <summary>Waits until a session of the user exists.</summary>
public interface ISessionWaiter
{
    Task WaitForSessionAsync(UserName userName, CancellationToken cancellationToken);
}

/// <summary>Finds the RDP client process that holds a session.</summary>
public interface IRdpProcessLocator
{
    Process? GetClientProcess(IUserSession session);
}

/// <summary>Locator for hosts with no RDP client processes to find.</summary>
public sealed class EmptyRdpProcessLocator : IRdpProcessLocator
{
    public Process? GetClientProcess(IUserSession session) => null;
}
