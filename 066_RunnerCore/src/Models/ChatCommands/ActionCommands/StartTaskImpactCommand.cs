/*
 * Defines a chat action command that asks the master server to start a remote task for a
 * task-impact contact, using a source contact whose chat and history receive the run's messages.
 * Execute hides the command UI and echoes the user's command. It then checks the target type and
 * points robot start/stop and task messages at the source and target chats and histories. Next it
 * checks the master connection, its API version, that the task is still queued and that it can
 * start, and only then calls StartTask. On success it stores the new queue item id and refreshes
 * the contacts; each failure posts an error message and returns early.
 */
using MasterApiVersions;
using VALVINOR;
using VALVINOR.Master.Enum;
using VALVINOR.Master.Tasks;
using DynamicData;
using EVVIVIO.RPA.Contracts.SignalR;
using ReactiveUI;
using Runner.Core.Arguments;
using Runner.Core.Builders;
using Runner.Core.Contacts;
using Runner.Core.InterfaceOptions;
using Runner.Core.Localization;
using Runner.Core.Services;
using Runner.Core.Services.CommandExecutionService;
using Runner.Core.Settings;
using Runner.Core.ViewModels;
using Runner.Core.ViewModels.Contacts;
using Runner.Core.ViewModels.Contacts.Impacts;
using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.MessagesManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Runner.Core.Models.ChatCommands.ActionCommand;
using Runner.Core.ViewModels.Contacts.Tasks;
using Runner.Logging;
using Runner.Core.Statuses;
using Splat;

namespace Runner.Core.Models.ChatCommands.ActionCommands;

/// <summary>
/// CommandArgs must be set through CreateArgs or CreateDefaultArgs before Execute runs, or Execute
/// throws.
/// </summary>
public sealed class StartTaskImpactCommand : IChatActionCommand
{
    /// <summary>
    /// Written only in Execute, holding the options last raised through UserInterfaceStateChanged.
    /// </summary>
    private UserInterfaceOptions _userInterfaceOptions;

    public StartTaskImpactCommand()
    {
        // Templates are built once per instance, so they are ready for command matching as soon as
        // the object exists.
        FillTemplates();
    }

    public IChatCommandArgs CommandArgs { get; private set; }

    public List<CommandTemplate> CommandTemplates { get; private set; }

    public string DefaultCommandText => ChatMessageBuilder.StartTaskImpactDefultCommand();

    public event EventHandler<UserInterfaceOptions> UserInterfaceStateChanged;

    /// <summary>
    /// The selected contact becomes the impact source and taskContactGuid the task to start;
    /// additionalArguments is not read.
    /// </summary>
    public void CreateArgs(string chatMessage, Guid selectedContactGuid, Guid taskContactGuid, List<object> additionalArguments)
    {
        CommandArgs = new StartTaskImpactArgs
        {
            MessageForChat = chatMessage,
            SourceContactGuid = selectedContactGuid,
            TargetContactGuid = taskContactGuid
        };
    }

    /// <summary>
    /// Source and target are both the selected contact, so Execute gets past the type check only
    /// when that contact is itself a task-impact contact, which then records itself as its own
    /// impact source.
    /// </summary>
    public void CreateDefaultArgs(IContact selectedContact, List<object> additionalArguments)
    {
        CommandArgs = new StartTaskImpactArgs
        {
            MessageForChat = DefaultCommandText,
            SourceContactGuid = selectedContact.Guid,
            TargetContactGuid = selectedContact.Guid
        };
    }

    public async Task Execute(ICommandExecutionService serviceForCommands)
    {
        // The hide event fires before the argument check, so listeners have already hidden
        // commands even when NotSupportedException is thrown; nothing in this method makes them
        // visible again.
        _userInterfaceOptions = new UserInterfaceOptions
        {
            AreVisibleCommands = false
        };
        UserInterfaceStateChanged?.Invoke(this, _userInterfaceOptions);

        if (CommandArgs is not StartTaskImpactArgs args)
        {
            throw new NotSupportedException();
        }
        var sourceContact = serviceForCommands.Services.ContactSearchingService.GetContactByGuid(args.SourceContactGuid);
        var targetContactViewModel = serviceForCommands.Services.ContactSearchingService.GetContactByGuid(args.TargetContactGuid);

        // The command is echoed with the prefix before any validation, so failed runs also show
        // what the user typed.
        await serviceForCommands.Managers.MessagesManager.MakeAndSendUserMessage(ChatMessageBuilder.CommandPrefix() + args.MessageForChat, MessageReceiverContactType.Current);

        if (targetContactViewModel is not MasterTaskImpactContactViewModel masterTaskImpactContactViewModel)
        {
            await serviceForCommands.Managers.MessagesManager.MakeAndSendRunnerMessage(
                ChatMessageBuilder.ContactTypeNotAllowToExecuteCommand(targetContactViewModel.DisplayName));
            return;
        }
        // The impact source is stored before the connection, queue and status checks, so it stays
        // set even if one of them returns early.
        masterTaskImpactContactViewModel.Contact.ImpactSourceGuid = args.SourceContactGuid;
        var runnerService = Locator.Current.GetService<IRunnerConnectionsService>();
        ContactViewModel sourceContactViewModel = serviceForCommands.Services.ContactSearchingService.GetContactByGuid(args.SourceContactGuid);
        ChatViewModel sourceChatViewModel = serviceForCommands.Services.ContactSearchingService.GetChatByGuid(args.SourceContactGuid);
        var targetContact = serviceForCommands.Services.ContactSearchingService.GetContactByGuid(args.TargetContactGuid);
        if (sourceChatViewModel == null || sourceContactViewModel == null)
        {
            await serviceForCommands.Managers.MessagesManager.MakeAndSendErrorMessage(
                Resources.ChatMessageBuilder_NotFoundScriptMessage,
                MessageReceiverContactType.Current,
                isUnread: true
            );
            return;
        }
        // Queued robot logs are drained before the RobotStartSource and RobotStopSource receivers
        // are replaced below.
        await serviceForCommands.Managers.RobotManager.WaitForEmptyLogsQueue();

        // Messages for RobotStartSource go both to the live source chat and to the source
        // contact's stored history; the same pairing follows for RobotStopSource.
        var mesReceivers = new List<IMessageReceiver>
        {
            new ChatMessageReceiver(sourceChatViewModel, MessageReceiverContactType.RobotStartSource),
            new HistoryMessageReceiver(sourceContactViewModel.Contact, MessageReceiverContactType.RobotStartSource)
        };

        serviceForCommands.Managers.MessagesManager.MessagesSender.SetNewReceiversForContactType(
            mesReceivers, MessageReceiverContactType.RobotStartSource);

        var taskExecMesReceivers = new List<IMessageReceiver>
        {
            new ChatMessageReceiver(sourceChatViewModel, MessageReceiverContactType.RobotStopSource),
            new HistoryMessageReceiver(sourceContactViewModel.Contact, MessageReceiverContactType.RobotStopSource),
        };

        serviceForCommands.Managers.MessagesManager.MessagesSender.SetNewReceiversForContactType(
            taskExecMesReceivers, MessageReceiverContactType.RobotStopSource);

        ChatViewModel currentChat = serviceForCommands.Services.ContactSearchingService.GetChatByGuid(args.TargetContactGuid);
        // This is the same lookup that passed the earlier type check, so it routes Task-type
        // messages to the target's chat and history.
        if(targetContact is MasterTaskImpactContactViewModel masterTarget)
        {
            var currentMessageReceivers = new List<IMessageReceiver>
            {
                new ChatMessageReceiver(currentChat, MessageReceiverContactType.Task),
                new HistoryMessageReceiver(masterTarget.Contact, MessageReceiverContactType.Task),
            };
            serviceForCommands.Managers.MessagesManager.MessagesSender.SetNewReceiversForContactType(
             currentMessageReceivers, MessageReceiverContactType.Task);
        }
        
         // The receiver changes above stay in place when these connection or version checks return
         // early.
         if (runnerService.MasterConnector == null)
         {
             await serviceForCommands.Managers.MessagesManager.MakeAndSendErrorMessage(ChatMessageBuilder.NoActviveEvvivioMasterConnection(),
                 MessageReceiverContactType.Current,
                 isUnread: true);
             return;
         }
         
         // Masters whose API is older than ApiVersions.RemoteTask cannot start tasks remotely, so
         // the required version is reported instead.
         if (runnerService.MasterConnector.MasterVersion < ApiVersions.RemoteTask)
         {
             await serviceForCommands.Managers.MessagesManager.MakeAndSendErrorMessage(
                 ChatMessageBuilder.OutOfDateVersionOfMasterToExecuteCommand(ApiVersions.RemoteTask),
                 MessageReceiverContactType.Current,
                 isUnread: true);
             return;
         }
         
        // Stays false if GetTaskList throws or returns null, so any failure there is treated as
        // the task not being queued.
        bool stillInQueue = false;
        
        try
        {
            var taskList = await runnerService.MasterConnector.MasterApi.GetTaskList();
            
            // Example: queue item ids {5, 7} with LastTaskQueueItemId 7 gives true; with 9 it
            // gives false.
            if (taskList!=null)
                stillInQueue = taskList.Any(t => t.TaskQueueItemId == masterTaskImpactContactViewModel.Contact.LastTaskQueueItemId);
        }
        catch
        {
            // ignored
        }

        
        // A task no longer in the master queue is reported and its status is set back to Waiting.
        if (!stillInQueue)
        {
            await serviceForCommands.Managers.MessagesManager.MakeAndSendErrorMessage(
                ChatMessageBuilder.TaskNotAssignedQueueExecuteCommand(masterTaskImpactContactViewModel.DisplayName),
                MessageReceiverContactType.Current,
                isUnread: true);
            masterTaskImpactContactViewModel.Contact.MasterTaskImpactStatus = MasterTaskImpactStatus.Waiting;
            return;

        }
        
        // CanStartTask is consulted only after the queue check, so a queued task can still be
        // refused for its current status.
        if (!masterTaskImpactContactViewModel.CanStartTask)
        {
            await serviceForCommands.Managers.MessagesManager.MakeAndSendErrorMessage(
                ChatMessageBuilder.TaskStatusNotAllowToExecuteCommand(masterTaskImpactContactViewModel.DisplayName),
                MessageReceiverContactType.Current,
                isUnread: true);
            return;
        }
        
        StartTaskResponse response = null;
       
        // Exceptions from StartTask are logged and leave response null, which is then reported
        // like a missing reply.
        try
        {
            response = await runnerService.MasterConnector.MasterApi.StartTask(masterTaskImpactContactViewModel.Contact.IdInMaster);
        }
        catch (Exception e)
        {
            RunnerLogger.Error(e);
        }

        if (response == null)
        {
            await serviceForCommands.Managers.MessagesManager.MakeAndSendMasterTaskImpactErrorMessage(
                masterTaskImpactContactViewModel.Contact,
                Resources.StartTaskImpactCommand_ResponseWasNotRecieved);
            return;
        }
        
        // Any non-success status is reported using the enum value's description text.
        if (response.StartTaskStatus != StartTaskStatus.Success)
        {
            var description = response.StartTaskStatus.GetDescription();
            await serviceForCommands.Managers.MessagesManager.MakeAndSendMasterTaskImpactErrorMessage(
                masterTaskImpactContactViewModel.Contact,
                description);
            return;
        }

       

        // Saving the new queue item id lets the next run's stillInQueue check look for this run.
        masterTaskImpactContactViewModel.Contact.LastTaskQueueItemId = response.TaskQueueItemId;
        
        // Master contacts are refreshed first, then the updated task contact is saved through
        // IContactService.
        await serviceForCommands.Managers.MasterManager.UpdateMasterTaskImpactContacts();
        await Locator.Current.GetService<IContactService>().UpdateMasterTaskImpactContactAsync(masterTaskImpactContactViewModel.Contact);
    }

    /// <summary>
    /// Word entries are whole words such as "start"; CharactersChain entries are stems or phrases
    /// such as "запус" and "turn on". "iniciar" appears under both Spanish and Portuguese.
    /// </summary>
    private void FillTemplates()
    {

        CommandTemplates = new List<CommandTemplate>();
        CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new[] { "старт", "начни", "поехали", "начинай", "погнали"}, Language.Russian, CommandTemplateType.Word));
        CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new[] { "запус", "вкл" }, Language.Russian, CommandTemplateType.CharactersChain));

        CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new[] { "launch", "begin", "start", "go", "enable", "run"}, Language.English, CommandTemplateType.Word));
        CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new[] { "turn on"}, Language.English, CommandTemplateType.CharactersChain));

        CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new[] { "lanzar", "comenzar", "iniciar", "encender", "activar", "ejecutar" }, Language.Spanish, CommandTemplateType.Word));

        CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new[] { "lançar", "iniciar", "começar", "ligar", "ativar", "habilitar", "executar" }, Language.Portuguese, CommandTemplateType.Word));
    }
}
