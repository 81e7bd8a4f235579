/*
 * Creates attachment-hub connections, optionally shaped by hub connection options.
 */
namespace ObsaNex.MasterConnection.QueueHost
{
    public interface IQueueHubConnectionFactory
    {
        IQueueHubConnection GetHostHubConnection(HubConnectionOptions? hubConnectionOptions = null);
    }
}
