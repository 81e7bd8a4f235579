using Newtonsoft.Json;
using Runner.Core.Contacts.Paths;
using Runner.Core.RobotLaunch;
using Runner.Core.Statuses;

namespace Runner.Core.Contacts.Tasks
{
    /// <summary>
    /// A contact that runs a robot project: its status, project file and launches.
    /// </summary>
    public interface ITaskContact : IContact
    {
        event EventHandler<TaskStatus> StatusChanged;

        TaskStatus Status { get; }

        string ProjectFilename { get; set; }

        bool WriteRobotStepsToHistory { get; set; }

        List<IRobotLaunch> Launches { get; set; }

        DateTime? LastLaunchDateTime { get; set; }

        DateTime NextLaunchDateTime { get; set; }

        void SetReadyStatus();
        void SetRunningStatus();
        void SetWaitingStatus();
        void SetFailedStatus();
        void SetCanceledStatus();
        void SetInactiveStatus();
        void SetCompleteStatus();
        void SetStatus(TaskStatus status);
    }

    public abstract class TaskContactBase : ContactBase, ITaskContact
    {
        public event EventHandler<TaskStatus> StatusChanged;

        [JsonProperty]
        public TaskStatus Status { get; private set; }

        [JsonProperty]
        public string ProjectFilename { get; set; }

        [JsonProperty]
        public bool WriteRobotStepsToHistory { get; set; } = true;

        [JsonIgnore]
        public List<IRobotLaunch> Launches { get; set; } = new();

        [JsonProperty]
        public DateTime? LastLaunchDateTime { get; set; }

        [JsonProperty]
        public DateTime NextLaunchDateTime { get; set; }

        public void SetReadyStatus() => SetStatus(TaskStatus.Ready);
        public void SetRunningStatus() => SetStatus(TaskStatus.Running);
        public void SetWaitingStatus() => SetStatus(TaskStatus.Waiting);
        public void SetFailedStatus() => SetStatus(TaskStatus.Failed);
        public void SetCanceledStatus() => SetStatus(TaskStatus.Canceled);
        public void SetInactiveStatus() => SetStatus(TaskStatus.Inactive);
        public void SetCompleteStatus() => SetStatus(TaskStatus.Complete);

        public void SetStatus(TaskStatus status)
        {
            Status = status;
            StatusChanged?.Invoke(this, status);
        }
    }

    public class LocalTaskContact : TaskContactBase
    {
        public LocalTaskContact()
        {
            HistoryLoadingInfo = new HistoryLoadingInfo();
            Paths = new LocalTaskContactPaths();
        }
    }

    public class MasterTaskContact : TaskContactBase
    {
        public MasterTaskContact()
        {
            HistoryLoadingInfo = new HistoryLoadingInfo();
            Paths = new MasterTaskContactPaths();
        }

        [JsonProperty]
        public Guid MasterConnectionGuid { get; set; }

        [JsonProperty]
        public string StoredMasterConnectionName { get; set; }

        [JsonProperty]
        public string StoredMasterProjectId { get; set; }

        [JsonProperty]
        public string StoredMasterProjectName { get; set; }

        [JsonProperty]
        public string Version { get; set; }

        [JsonProperty]
        public DateTime DownloadDateTime { get; set; }

        /// <summary>The previous project file kept for a rollback, and its version.</summary>
        [JsonProperty]
        public string? RollbackProjectFilename { get; set; }

        [JsonProperty]
        public string? RollbackProjectVersion { get; set; }
    }
}
