/*
 * Configuration for QueueHubConnectionFactory: the master instance address and machine id, both
 * optional.
 */
namespace ObsaNex.MasterConnection.QueueHost;

public class QueueHubConnectionOptions
{
    public Uri? MasterUri { get; set; }
    public string? MachineId { get; set; }
}
