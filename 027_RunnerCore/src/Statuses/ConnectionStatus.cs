/*
 * Names connection states, numbered implicitly from zero in declaration order, so Connected is the
 * default value.
 */
namespace Runner.Core.Statuses
{
    public enum ConnectionStatus
    {
        Connected,
        Disconnected,
        Connecting,
        Inactive,
        Accept,
        Error,
        Established,
        NotConnected,
        Online,
        RequestSent,
        UnavailableForConnection,
        WaitingForConnection
    }
}
