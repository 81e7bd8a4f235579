using System.Collections.ObjectModel;
using System.ComponentModel;
using Newtonsoft.Json;
using ObsaNex.MasterConnection.MasterConnectors;
using ObsaNex.MasterConnection.QueueHost;
using Robot.Core.Impl.SerializationTypes;
using Runner.Core.Contacts.Paths;
using Runner.Core.Localization;
using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.MessageModels;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.RobotLaunch;
using Runner.Core.ViewModels;
using Runner.Core.ViewModels.Contacts;
using Runner.Core.ViewModels.Messages;

namespace Runner.Core.Services
{
    /// <summary>
    /// Launch records of task contacts, one JSON file per launch in the contact's launches folder.
    /// </summary>
    public class RobotLaunchService : IRobotLaunchService
    {
        public IRobotLaunch CreateLaunch() => new RobotLaunchBase(true);

        public IRobotLaunch Start(IRobotLaunch launchToStart, string launchesFolder)
        {
            launchToStart.Start = DateTime.Now;
            return Save(launchToStart, TaskStatus.Running, launchesFolder);
        }

        public IRobotLaunch ForceStop(IRobotLaunch launchToStop, string launchesFolder) => End(launchToStop, TaskStatus.Canceled, launchesFolder);

        public IRobotLaunch StopWithComplete(IRobotLaunch launchToStop, string launchesFolder) => End(launchToStop, TaskStatus.Complete, launchesFolder);

        public IRobotLaunch StopWithFailure(IRobotLaunch launchToStop, string launchesFolder) => End(launchToStop, TaskStatus.Failed, launchesFolder);

        public IRobotLaunch StartRobotWaiting(IRobotLaunch launchToWait, string launchesFolder) => Save(launchToWait, TaskStatus.Waiting, launchesFolder);

        public IRobotLaunch StopRobotWaiting(IRobotLaunch launchToResume, string launchesFolder) => Save(launchToResume, TaskStatus.Running, launchesFolder);

        public async Task<List<IRobotLaunch>> LoadRobotLaunchesAsync(string launchesFolder)
        {
            var launches = new List<IRobotLaunch>();
            if (!Directory.Exists(launchesFolder))
                return launches;
            foreach (var file in Directory.GetFiles(launchesFolder, "*." + PathBuilder.JsonExtension))
            {
                try
                {
                    var launch = JsonConvert.DeserializeObject<RobotLaunchBase>(await File.ReadAllTextAsync(file));
                    if (launch != null) launches.Add(launch);
                }
                catch (JsonException)
                {
                }
            }
            return launches.OrderBy(x => x.Start).ToList();
        }

        /// <summary>The status of the latest launch; Ready when there is none.</summary>
        public async Task<TaskStatus> GetLastContactStatusAsync(string launchesFolder)
        {
            var last = (await LoadRobotLaunchesAsync(launchesFolder)).LastOrDefault();
            return last?.Status ?? TaskStatus.Ready;
        }

        private IRobotLaunch End(IRobotLaunch launch, TaskStatus status, string launchesFolder)
        {
            launch.End = DateTime.Now;
            return Save(launch, status, launchesFolder);
        }

        private static IRobotLaunch Save(IRobotLaunch launch, TaskStatus status, string launchesFolder)
        {
            launch.Status = status;
            Directory.CreateDirectory(launchesFolder);
            File.WriteAllText(PathBuilder.BuildLaunchFilename(launchesFolder, launch.Guid.ToString()), JsonConvert.SerializeObject(launch));
            return launch;
        }
    }

    /// <summary>A contact view model bound with its chat, for unread counts.</summary>
    public class BindModel
    {
        public List<object> ViewModels { get; } = new();
    }

    /// <summary>
    /// Binds each contact view model to its chat and keeps the unread counts of the contacts.
    /// </summary>
    public class UnreadMessageService : IUnreadMessageService
    {
        private readonly List<BindModel> _binds = new();

        public T GetViewModel<T>(object viewModel) where T : class =>
            GetBind(viewModel)?.ViewModels.OfType<T>().FirstOrDefault();

        public void SetUnreadCount(object viewModel, int count)
        {
            var contact = GetViewModel<ContactViewModel>(viewModel);
            if (contact == null) return;
            contact.UnreadMessagesCount = count;
            contact.HasUnreadMessages = count > 0;
            contact.Contact.UnreadMessagesCount = count;
            contact.Contact.HasUnreadMessages = count > 0;
        }

        public async void SetUnreadCount(object viewModel, int count, int delay)
        {
            await Task.Delay(delay);
            SetUnreadCount(viewModel, count);
        }

        public void SetBind(params object[] viewModels)
        {
            var bind = new BindModel();
            bind.ViewModels.AddRange(viewModels.SelectMany(x => x is object[] inner ? inner : new[] { x }));
            lock (_binds) _binds.Add(bind);
        }

        public BindModel GetBind(object viewModel)
        {
            lock (_binds) return _binds.FirstOrDefault(x => x.ViewModels.Contains(viewModel));
        }

        public void Remove(object viewModel)
        {
            lock (_binds) _binds.RemoveAll(x => x.ViewModels.Contains(viewModel));
        }

        /// <summary>
        /// The unread counts live in the contacts' settings files, which the contact service writes; nothing else to keep.
        /// </summary>
        public void SaveUnreadMessagesToFile()
        {
        }
    }

    /// <summary>
    /// The Runner's connection to a Master: the connector and its queue hub.
    /// </summary>
    public class RunnerConnectionsService : IRunnerConnectionsService
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        public MasterConnector MasterConnector { get; private set; }

        public IQueueHubConnection QueueConnection { get; set; }

        public void CreateMasterConnector(string uri, string login, string password)
        {
            MasterConnector = new MasterConnector(new Uri(uri), login, password);
            QueueConnection = new QueueHubApiConnectionFactory(new HttpClient(), new Uri(uri), login, password).GetHostHubConnection();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MasterConnector)));
        }
    }

    /// <summary>
    /// The Runner's own chat notices: the empty-history line and the date separators.
    /// </summary>
    public class SystemMessagesService : ISystemMessagesService
    {
        public bool CheckAddingMessageWithSystemDateToChat(bool condition, ObservableCollection<MessageViewModel> chatMessages) =>
            condition && chatMessages.Count > 0;

        public bool CheckEmptyHistoryMessage(int messagesInChat, IMessage firstChatMessage) =>
            messagesInChat == 1 && firstChatMessage?.SenderType == MessageSenderType.Runner
            && firstChatMessage.FirstTextContent?.TextMessage == Resources.ChatViewModel_EmptyHistory;

        public IMessage GetEmptyHistoryDefaultMessage() =>
            new SimpleMessage(MessageSenderType.Runner, Resources.ChatViewModel_EmptyHistory, DateTime.Now) { UnreadData = false };

        public IMessage GetSystemMessageWithDate(DateTime date) =>
            new SimpleMessage(MessageSenderType.System, date.ToString("D"), date.Date) { UnreadData = false };

        /// <summary>A date line before each first message of a day that has none.</summary>
        public List<(IMessage systemDateMessage, int index)> GetNewSystemMessages(ObservableCollection<MessageViewModel> chatMessages)
        {
            var result = new List<(IMessage, int)>();
            DateTime? day = null;
            for (var i = 0; i < chatMessages.Count; i++)
            {
                var message = chatMessages[i].Message;
                if (message.SenderType == MessageSenderType.System)
                {
                    day = message.DateTime.Date;
                    continue;
                }
                if (day != message.DateTime.Date)
                {
                    result.Add((GetSystemMessageWithDate(message.DateTime), i + result.Count));
                    day = message.DateTime.Date;
                }
            }
            return result;
        }
    }
}

namespace Runner.Core.Arguments
{
    /// <summary>What a start command hands the robot manager.</summary>
    public class StartRobotEventArgs
    {
        public string PathToFile { get; set; }
        public RobotStartedBy RobotStartedBy { get; set; }
        public bool IsZipped { get; set; }
        public string Parameters { get; set; }
    }
}
