/*
 * Builds attachment-hub connections for a master instance identified by a machine id. It takes the
 * instance address either directly or from QueueHubConnectionOptions, and wraps each base-class
 * hub connection in a QueueHubConnection.
 */
namespace ObsaNex.MasterConnection.QueueHost;

using System.Net.Http;
using Microsoft.Extensions.Options;

public class QueueHubConnectionFactory : HubConnectionFactory, IQueueHubConnectionFactory
    {
        private const string PathToAttachmentFileHub = "attachmentFileHub";
        private const string PathToAccessToken = "/token";


        public QueueHubConnectionFactory(HttpClient httpClient, Uri instanceUri, string machineId) : base(httpClient, instanceUri, machineId)
        {
        }


        /// <summary>
        /// Values are read once, at construction. The null-forgiving operators mean a missing
        /// MasterUri or MachineId is passed on as null without any check here.
        /// </summary>
        public QueueHubConnectionFactory(HttpClient httpClient, IOptions<QueueHubConnectionOptions> options) :
            this(httpClient, options.Value.MasterUri!, options.Value.MachineId!)
        {
        }


        protected override Uri GetHubUri()
        {
            var builder = new UriBuilder(InstanceUri)
            {
                Path = PathToAttachmentFileHub
            };
            return builder.Uri;
        }


        /// <summary>
        /// Replaces any path on the instance address with /token, keeping scheme, host and port.
        /// </summary>
        protected override Uri GetAccessTokenUri()
        {
            var builder = new UriBuilder(InstanceUri)
            {
                Path = PathToAccessToken
            };
            return builder.Uri;
        }


        public IQueueHubConnection GetHostHubConnection(HubConnectionOptions? hubConnectionOptions = null)
        {
            var (hubConnection, _) = GetHubConnection(hubConnectionOptions);
            return new QueueHubConnection(hubConnection, InstanceUri);
        }
}
