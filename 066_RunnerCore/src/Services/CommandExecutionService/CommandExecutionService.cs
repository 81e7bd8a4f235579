using System.Reactive;
using ReactiveUI;
using Runner.ActivitiesCommunication;
using Runner.Core.Arguments;
using Runner.Core.Contacts;
using Runner.Core.Contacts.Connections;
using Runner.Core.Contacts.Custom;
using Runner.Core.Contacts.Impacts;
using Runner.Core.Contacts.Runner;
using Runner.Core.Contacts.Tasks;
using Runner.Core.Managers;
using Runner.Core.Models.ChatCommands;
using Runner.Core.Models.ChatCommands.ActionCommand;
using Runner.Core.Models.ChatCommands.ActionCommands;
using Runner.Core.Models.ChatCommands.TalkingCommand;
using Runner.Core.Models.ChatCommands.TalkingCommands;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.Statuses;
using Runner.Core.ViewModels.Contacts;
using Robot.Core;

namespace Runner.Core.Services.CommandExecutionService;

/// <summary>The services chat commands use.</summary>
public class InnerServices
{
    public ContactSearchingService ContactSearchingService { get; set; }
}

/// <summary>The managers chat commands use.</summary>
public class InnerManagers
{
    public MessagesManager MessagesManager { get; set; }
    public RobotManager RobotManager { get; set; }
    public MasterTaskImpactContactManager MasterManager { get; set; }
}

/// <summary>
/// Knows the chat commands, recognises them in chat text, and runs them with the managers and services.
/// </summary>
public class CommandExecutionService : ICommandExecutionService
{
    private readonly Dictionary<IChatCommand, List<Type>> _commandContacts = new();
    private EventHandler<CommunicatorMessage>? _receivedMessage;
    private EventHandler<CommunicatorMessage>? _answerMessage;
    private EventHandler<bool>? _robotStopOrException;
    private ReactiveCommand<List<MasterTaskImpactInfo>, Unit>? _updateTaskImpactContacts;

    public CommandExecutionService()
    {
        var tasks = new List<Type> { typeof(ITaskContact), typeof(RunnerContact) };
        var connections = new List<Type> { typeof(IConnectionContact), typeof(RunnerContact) };
        var impacts = new List<Type> { typeof(IImpactContact), typeof(RunnerContact) };
        var talking = new List<Type> { typeof(RunnerContact) };
        AddCommandToList(new StartTaskCommand(), tasks);
        AddCommandToList(new StopTaskCommand(), tasks);
        AddCommandToList(new SendAnswerCommand(), new List<Type> { typeof(ITaskContact) });
        AddCommandToList(new ConnectCommand(), connections);
        AddCommandToList(new DisconnectCommand(), connections);
        AddCommandToList(new LoadTasksCommand(), connections);
        AddCommandToList(new StartTaskImpactCommand(), impacts);
        AddCommandToList(new CancelTaskImpactCommand(), impacts);
        AddCommandToList(new SayHelloCommand(), talking);
        AddCommandToList(new AskHowAreYouCommand(), talking);
        AddCommandToList(new CallToadCommand(), talking);
    }

    public event EventHandler<CustomContactEnvironmentData> MasterConnectionStateChanged;
    public event EventHandler<ConnectionStatus> ConnectionStatusChanged;

    public List<IChatCommand> AllCommands { get; } = new();
    public InnerServices Services { get; } = new();
    public InnerManagers Managers { get; } = new();
    public bool MasterTasksLoading { get; set; }

    public void CallConnectedToMasterEvent(string connectedMasterAddress, string connectedMasterUsername)
    {
        var data = CustomContactEnvironmentData.GetInstance();
        data.MasterAddress = connectedMasterAddress;
        data.MasterUsername = connectedMasterUsername;
        data.IsConnectedToMaster = true;
        MasterConnectionStateChanged?.Invoke(this, data);
        ConnectionStatusChanged?.Invoke(this, ConnectionStatus.Connected);
    }

    public void CallDisconnectedFromMasterEvent()
    {
        var data = CustomContactEnvironmentData.GetInstance();
        data.MasterAddress = null;
        data.MasterUsername = null;
        data.IsConnectedToMaster = false;
        MasterConnectionStateChanged?.Invoke(this, data);
        ConnectionStatusChanged?.Invoke(this, ConnectionStatus.Disconnected);
    }

    /// <summary>
    /// A message is a command when a template of a command allowed for the contact's kind matches it:
    /// a Word template matches a whole word, a CharactersChain template any part of the text.
    /// </summary>
    public bool TryAnalyzeMessage(string message, MessageSenderType sender, IContact targetContact, out IChatCommand command)
    {
        command = null;
        if (string.IsNullOrWhiteSpace(message) || sender != MessageSenderType.User || targetContact == null)
            return false;
        var text = message.ToLowerInvariant();
        var words = text.Split(new[] { ' ', ',', '.', '!', '?', ';', ':' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (var candidate in AllCommands)
        {
            if (!_commandContacts[candidate].Any(t => t.IsInstanceOfType(targetContact)))
                continue;
            if (candidate.CommandTemplates.Any(t => t.Type == CommandTemplateType.Word
                    ? words.Contains(t.Text.ToLowerInvariant())
                    : text.Contains(t.Text.ToLowerInvariant())))
            {
                command = candidate;
                return true;
            }
        }
        return false;
    }

    public void UpdateTaskImpactContacts(List<MasterTaskImpactInfo> masterTaskImpactInfos) =>
        _updateTaskImpactContacts?.Execute(masterTaskImpactInfos).Subscribe();

    public void SetManagers(MessagesManager messagesManager, RobotManager robotManager, MasterTaskImpactContactManager masterManager)
    {
        Managers.MessagesManager = messagesManager;
        Managers.RobotManager = robotManager;
        Managers.MasterManager = masterManager;
    }

    public void SetServices(ContactSearchingService contactSearchingService) =>
        Services.ContactSearchingService = contactSearchingService;

    public void SetActivityServerEventHandlers(EventHandler<CommunicatorMessage> receivedMessage,
        EventHandler<CommunicatorMessage> answerMessage, EventHandler<bool> robotStopOrException)
    {
        _receivedMessage = receivedMessage;
        _answerMessage = answerMessage;
        _robotStopOrException = robotStopOrException;
    }

    /// <summary>
    /// The command whose arguments have the type of args, given those arguments.
    /// </summary>
    public IChatActionCommand InitializeChatActionCommand(IChatCommandArgs args)
    {
        IChatActionCommand command = args switch
        {
            StartTaskArgs => AllCommands.OfType<StartTaskCommand>().First(),
            StopTaskArgs => AllCommands.OfType<StopTaskCommand>().First(),
            SendAnswerArgs => AllCommands.OfType<SendAnswerCommand>().First(),
            ConnectArgs => AllCommands.OfType<ConnectCommand>().First(),
            DisconnectArgs => AllCommands.OfType<DisconnectCommand>().First(),
            LoadTasksArgs => AllCommands.OfType<LoadTasksCommand>().First(),
            StartTaskImpactArgs => AllCommands.OfType<StartTaskImpactCommand>().First(),
            CancelTaskImpactArgs => AllCommands.OfType<CancelTaskImpactCommand>().First(),
            _ => throw new NotSupportedException(args?.GetType().Name)
        };
        var extra = new List<object>();
        if (args is StartTaskArgs { RobotExtended: not null } start)
            extra.Add(start.RobotExtended);
        command.CreateArgs(args.MessageForChat, args.SourceContactGuid, args.TargetContactGuid, extra);
        return command;
    }

    /// <summary>
    /// Commands wait while Master tasks are loading.
    /// </summary>
    public Task<bool> CanRunCommand(IChatCommand command) => Task.FromResult(command != null && !MasterTasksLoading);

    public void AddCommandToList(IChatCommand commandToAdd, List<Type> contacts)
    {
        AllCommands.Add(commandToAdd);
        _commandContacts[commandToAdd] = contacts;
    }

    public void CreateServiceCommands(ReactiveCommand<List<MasterTaskImpactInfo>, Unit> updateTaskImpactContactsReactiveCommand) =>
        _updateTaskImpactContacts = updateTaskImpactContactsReactiveCommand;

    /// <summary>
    /// A new bridge for the robot run of the task, wired to the main window's handlers.
    /// </summary>
    public CommunicatorActivityServer InitializeActivityConnection(ContactViewModel taskContact, ContactViewModel sourceContact)
    {
        var server = new CommunicatorActivityServer(taskContact.ContactGuid, sourceContact.ContactGuid, Guid.Empty);
        if (_receivedMessage != null) server.ReceivedMessage += _receivedMessage;
        if (_answerMessage != null) server.AnswerMessage += _answerMessage;
        if (_robotStopOrException != null) server.RobotStopOrException += _robotStopOrException;
        CommunicatorActivityServerFactory.SetServer(server);
        return server;
    }

    /// <summary>
    /// The run is over: its bridge no longer takes questions.
    /// </summary>
    public void RemoveActivityEvents(IRobotExtended robot)
    {
        var server = CommunicatorActivityServerFactory.GetServer();
        if (server == null)
            return;
        if (_receivedMessage != null) server.ReceivedMessage -= _receivedMessage;
        if (_answerMessage != null) server.AnswerMessage -= _answerMessage;
        if (_robotStopOrException != null) server.RobotStopOrException -= _robotStopOrException;
    }
}
