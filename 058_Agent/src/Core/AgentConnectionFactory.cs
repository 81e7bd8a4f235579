namespace Agent.Core
{
    using System.Net.Http;

    using Agent.Core.Diagnostics;

    using Microsoft.AspNetCore.SignalR.Client;

    using Newtonsoft.Json;

    using ObsaNex.MasterConnection;

    /// <summary>
    /// Builds the agent's connection to {Master}agentHub, signed in by the agent's id through Master's
    /// /token (041's machine-id sign-in). URL and id are set anew before each connect; with a
    /// diagnostics provider set, every connection answers Master's "GetDiagnostics".
    /// </summary>
    public sealed class AgentConnectionFactory
    {
        private Uri _connectionUrl;
        private string _agentUid;
        private IDiagnosticProvider _diagnostics;

        public void SetConnectionUrl(string connectionUrl)
            // Hub and token paths are put after the address, so it is kept as a folder.
            => _connectionUrl = new Uri(connectionUrl.EndsWith('/') ? connectionUrl : connectionUrl + "/");

        public void SetAgentUid(string agentUid) => _agentUid = agentUid;

        public void SetDiagnostics(IDiagnosticProvider diagnostics) => _diagnostics = diagnostics;

        public HubConnection CreateConnection()
        {
            var connection = new AgentHubConnectionFactory(new HttpClient(), _connectionUrl, _agentUid).Create();

            if (_diagnostics is { } diagnostics)
            {
                connection.On("GetDiagnostics", () => JsonConvert.SerializeObject(new
                {
                    Screenshot = diagnostics.GetScreenshotData(),
                    AllocatedMemory = diagnostics.GetAllocatedMemoryPercent(),
                    Processes = diagnostics.GetTopConsumingProcesses(),
                    SystemEvents = diagnostics.GetLastMessagesFromEventLog(EventProvider.System),
                    ApplicationEvents = diagnostics.GetLastMessagesFromEventLog(EventProvider.Application)
                }));
            }

            return connection;
        }

        private sealed class AgentHubConnectionFactory : HubConnectionFactory
        {
            private const string PathToAgentHub = "agentHub";
            private const string PathToAccessToken = "token";

            public AgentHubConnectionFactory(HttpClient httpClient, Uri instanceUri, string agentUid)
                : base(httpClient, instanceUri, agentUid)
            {
            }

            protected override Uri GetHubUri() => new(InstanceUri, PathToAgentHub);

            protected override Uri GetAccessTokenUri() => new(InstanceUri, PathToAccessToken);

            public HubConnection Create() => GetHubConnection(null).Connection;
        }
    }
}
