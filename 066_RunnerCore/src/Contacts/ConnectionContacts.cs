using Newtonsoft.Json;
using Runner.Core.Contacts.Paths;
using Runner.Core.Statuses;

namespace Runner.Core.Contacts.Connections
{
    /// <summary>
    /// A contact holding a connection to a Master server.
    /// </summary>
    public interface IConnectionContact : IContact
    {
        event EventHandler<ConnectionStatus> StatusChanged;

        ConnectionStatus Status { get; }

        string Address { get; set; }

        string Login { get; set; }

        byte[] PasswordHash { get; set; }

        bool PasswordHashCanDecrypted { get; set; }

        void SetStatus(ConnectionStatus status);
        void SetConnectingStatus();
        void SetConnectedStatus();
        void SetDisconnectedStatus();
        void SetInactiveStatus();
    }

    public abstract class ConnectionContactBase : ContactBase, IConnectionContact
    {
        public event EventHandler<ConnectionStatus> StatusChanged;

        [JsonIgnore]
        public ConnectionStatus Status { get; private set; } = ConnectionStatus.WaitingForConnection;

        [JsonProperty]
        public string Address { get; set; }

        [JsonProperty]
        public string Login { get; set; }

        [JsonProperty]
        public byte[] PasswordHash { get; set; }

        [JsonIgnore]
        public bool PasswordHashCanDecrypted { get; set; } = true;

        public void SetConnectingStatus() => SetStatus(ConnectionStatus.Connecting);
        public void SetConnectedStatus() => SetStatus(ConnectionStatus.Connected);
        public void SetDisconnectedStatus() => SetStatus(ConnectionStatus.WaitingForConnection);
        public void SetInactiveStatus() => SetStatus(ConnectionStatus.Inactive);

        public void SetStatus(ConnectionStatus status)
        {
            Status = status;
            StatusChanged?.Invoke(this, status);
        }
    }

    public class MasterConnectionContact : ConnectionContactBase
    {
        public MasterConnectionContact()
        {
            HistoryLoadingInfo = new HistoryLoadingInfo();
            Paths = new MasterConnectionContactPaths();
        }

        /// <summary>The contact's own id, by which Master task contacts name their connection.</summary>
        [JsonIgnore]
        public Guid Id => Guid;

        [JsonProperty]
        public bool AutoConnect { get; set; }

        [JsonIgnore]
        public string Token { get; set; }

        /// <summary>Whether a contact belongs to this Master (a Master task downloaded from it).</summary>
        public bool IsRunnerServerContact(IContact contact) =>
            contact is Tasks.MasterTaskContact task && task.MasterConnectionGuid == Guid;
    }
}
