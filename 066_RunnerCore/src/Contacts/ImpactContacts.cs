using Newtonsoft.Json;
using Runner.Core.Contacts.Paths;
using Runner.Core.Statuses;

namespace Runner.Core.Contacts.Impacts
{
    /// <summary>
    /// A contact standing for a task that runs on a Master server.
    /// </summary>
    public interface IImpactContact : IContact
    {
        Guid MasterConnectionGuid { get; set; }
    }

    public class MasterTaskImpactContact : ContactBase, IImpactContact
    {
        public event EventHandler<MasterTaskImpactStatus> StatusChanged;

        public MasterTaskImpactContact()
        {

            HistoryLoadingInfo = new HistoryLoadingInfo();
            Paths = new MasterTaskImpactContactPath();
        }

        [JsonProperty]
        public Guid MasterConnectionGuid { get; set; }

        [JsonProperty]
        public int IdInMaster { get; set; }

        [JsonProperty]
        public string TaskNameOnMaster { get; set; }

        [JsonIgnore]
        public bool MasterIsFound { get; set; }

        [JsonProperty]
        public string MasterContactDisplayName { get; set; }

        [JsonProperty]
        public bool NameWasChangedByUser { get; set; }

        /// <summary>The contact the last start of this task came from.</summary>
        [JsonIgnore]
        public Guid ImpactSourceGuid { get; set; }

        [JsonProperty]
        public int? LastTaskQueueItemId { get; set; }

        private MasterTaskImpactStatus _status;

        [JsonProperty]
        public MasterTaskImpactStatus MasterTaskImpactStatus
        {
            get => _status;
            set
            {
                _status = value;
                StatusChanged?.Invoke(this, value);
            }
        }
    }

    /// <summary>
    /// A task as a Master lists it, before it becomes an impact contact.
    /// </summary>
    public class MasterTaskImpactInfo
    {
        public int TaskId { get; set; }

        public Guid MasterGuid { get; set; }

        public string TaskName { get; set; }

        public string? TaskDescription { get; set; }

        public string? MasterName { get; set; }

        public MasterTaskImpactStatus Status { get; set; }
    }
}
