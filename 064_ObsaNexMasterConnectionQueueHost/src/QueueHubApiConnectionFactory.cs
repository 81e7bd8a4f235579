/*
 * Builds attachment-hub connections for a master instance using a user name and password. It
 * derives the hub and token endpoints from the instance address and wraps the base class's hub
 * connection in a QueueHubConnection.
 */
namespace ObsaNex.MasterConnection.QueueHost; 

using System.Net.Http;

public class QueueHubApiConnectionFactory : HubApiConnectionFactory, IQueueHubConnectionFactory
{
    const string PathAttachmentFileHub = "attachmentFileHub";
    const string PathToApiToken = "/api/tokenByBodyData";

    public QueueHubApiConnectionFactory(HttpClient httpClient, Uri instanceUri, string userName, string password)
        : base(httpClient, instanceUri, userName, password)
    {
    }

    protected override Uri GetHubUri()
    {
        var builder = new UriBuilder(InstanceUri)
        {
            Path = PathAttachmentFileHub
        };
        return builder.Uri;
    }

    protected override Uri GetAccessTokenUri()
    {
        var builder = new UriBuilder(InstanceUri)
        {
            Path = PathToApiToken
        };
        return builder.Uri;
    }

    public IQueueHubConnection GetHostHubConnection(HubConnectionOptions? hubConnectionOptions = null)
    {
        // Only the first element of the tuple is used.
        var (hubConnection, _) = GetHubConnection(hubConnectionOptions);

        return new QueueHubConnection(hubConnection, InstanceUri);
    }
}
