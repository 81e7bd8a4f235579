/*
 * Five connection states, valued from Connected = 0 through NotConnected = 4.
 */
namespace VALVINOR.Master.Enum
{
    public enum ConnectionStatus
    {
        Connected,

        Connecting,

        Disconnected,

        Inactive,

        NotConnected
    }
}
