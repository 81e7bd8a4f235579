namespace ObsaNex.MasterConnection.HostHub;

public class HostHubConnectionOptions
{
    public Uri? MasterUri { get; set; }
    public string? MachineId { get; set; }
}
