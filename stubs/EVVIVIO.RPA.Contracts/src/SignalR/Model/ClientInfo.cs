// Stand-in for ClientInfo from the in-house EVVIVIO.RPA.Contracts package: what a client reports
// about its machine to the Master server.
namespace EVVIVIO.RPA.Contracts.SignalR.Model
{
    public class ClientInfo
    {
        public string ComputerName { get; set; }

        public DateTimeOffset DateTime { get; set; }

        public string MacAddress { get; set; }

        public string OperationSystem { get; set; }

        public bool UsingLocalLicense { get; set; }
    }
}
