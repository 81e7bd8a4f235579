/*
 * Runs the chat command that fetches the task list from a connected master and turns it into task
 * impact contacts. Execute sets the MasterTasksLoading flag on the execution service, then checks
 * the target contact type, the presence of a master connector and the master's API version. It
 * reports each refusal as a base connection message. It then requests the task list, drops
 * template tasks and maps the rest to MasterTaskImpactInfo entries tagged with the master's name
 * and Guid. The flag is cleared before each return, and CommandArgs must be set by CreateArgs or
 * CreateDefaultArgs first.
 */
using MasterApiVersions;
using Splat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALVINOR.Master;
using Runner.Core.Arguments;
using Runner.Core.Builders;
using Runner.Core.Contacts;
using Runner.Core.Contacts.Impacts;
using Runner.Core.InterfaceOptions;
using Runner.Core.Models.ChatCommands.ActionCommand;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.Services;
using Runner.Core.Services.CommandExecutionService;
using Runner.Core.Settings;
using Runner.Core.ViewModels.Contacts;
using Runner.Core.ViewModels.Contacts.Connections;

namespace Runner.Core.Models.ChatCommands.ActionCommands;

public class LoadTasksCommand : IChatActionCommand
{
    #region Fields

    private UserInterfaceOptions? _userInterfaceOptions;

    #endregion


    #region Properties

    public IChatCommandArgs? CommandArgs { get; private set; }
    public List<CommandTemplate> CommandTemplates { get; private set; }
    public string DefaultCommandText => ChatMessageBuilder.LoadTasks();

    #endregion


    #region Constructors

    public LoadTasksCommand()
    {
        FillTemplates();
    }

    #endregion


    #region Events

    public event EventHandler<UserInterfaceOptions>? UserInterfaceStateChanged;

    #endregion


    #region Methods

    /// <summary>
    /// additionalArguments may be null and is not read; the message is stored as typed and the
    /// command targets targetContactGuid.
    /// </summary>
    public void CreateArgs(string chatMessage, Guid selectedContactGuid, Guid targetContactGuid,
        List<object>? additionalArguments)
    {
        CommandArgs = new LoadTasksArgs
        {
            MessageForChat = chatMessage,
            SourceContactGuid = selectedContactGuid,
            TargetContactGuid = targetContactGuid
        };
    }

    /// <summary>
    /// Both source and target are the selected contact, so the default command loads tasks for the
    /// contact currently selected.
    /// </summary>
    public void CreateDefaultArgs(IContact selectedContact, List<object>? additionalArguments)
    {
        CommandArgs = new LoadTasksArgs
        {
            MessageForChat = DefaultCommandText,
            SourceContactGuid = selectedContact.Guid,
            TargetContactGuid = selectedContact.Guid
        };
    }
    /// <summary>
    /// A null service throws before any state changes, so the loading flag is never left set by
    /// that case.
    /// </summary>
    public async Task Execute(ICommandExecutionService serviceForCommands)
    {
        if (serviceForCommands is null)
        {
            throw new ArgumentNullException(nameof(serviceForCommands));
        }
        // Set before anything else so the service knows a load is in progress; each return below
        // clears it first.
        serviceForCommands.MasterTasksLoading = true;
        _userInterfaceOptions = new UserInterfaceOptions
        {
            AreVisibleCommands = false
        };

        UserInterfaceStateChanged?.Invoke(this, _userInterfaceOptions);

        // Args of any other type, including null, end the command with NotSupportedException.
        if (CommandArgs is not LoadTasksArgs args)
        {
            throw new NotSupportedException();
        }

        // Unlike the connect and disconnect commands, the echo goes to the ConnectionSource
        // receivers rather than Current.
        await serviceForCommands.Managers.MessagesManager!.MakeAndSendUserMessage(
                                                                                   ChatMessageBuilder.CommandPrefix()
                                                                                 + args.MessageForChat,
                                                                                   MessageReceiverContactType
                                                                                      .ConnectionSource);

        ContactViewModel targetContact =
            serviceForCommands.Services.ContactSearchingService!.GetContactByGuid(args.TargetContactGuid);

        // Only master connection contacts can load tasks; other contact types get the contact-type
        // refusal.
        if(targetContact is not MasterConnectionContactViewModel masterConnectionContactViewModel)
        {
            await serviceForCommands.Managers.MessagesManager.MakeAndSendBaseConnectionMessage(
                                                                                               ChatMessageBuilder.ContactTypeNotAllowToExecuteCommand(targetContact.DisplayName));
            serviceForCommands.MasterTasksLoading = false;
            return;
        }


        // The server version check needs a connector; with no connection the command stops here.
        IRunnerConnectionsService? runnerConnectionsService = Locator.Current.GetService<IRunnerConnectionsService>();

        if(runnerConnectionsService?.MasterConnector is null)
        {
            await serviceForCommands.Managers.MessagesManager.MakeAndSendBaseConnectionMessage(
                                                                                               ChatMessageBuilder.ConnectionsStatusNotAllowToExecuteCommand(
                                                                                                                                                            targetContact.DisplayName));
            serviceForCommands.MasterTasksLoading = false;
            return;
        }

        // Masters older than ApiVersions.RemoteTask cannot serve the list, and the message names
        // the required version.
        if(runnerConnectionsService.MasterConnector.MasterVersion < ApiVersions.RemoteTask)
        {
            await serviceForCommands.Managers.MessagesManager.MakeAndSendBaseConnectionMessage(
                                                                                               ChatMessageBuilder.OutOfDateVersionOfMasterToExecuteCommand(ApiVersions.RemoteTask));
            serviceForCommands.MasterTasksLoading = false;
            return;
        }

        if(!masterConnectionContactViewModel.CanLoadTasks)
        {
            await serviceForCommands.Managers.MessagesManager.MakeAndSendBaseConnectionMessage(
                                                                                               ChatMessageBuilder.ConnectionsStatusNotAllowToExecuteCommand(
                                                                                                                                                            targetContact.DisplayName));
        }

        // Stays null when the request throws, and a null result from GetTaskList is treated the
        // same way by the check below.
        VALVINOR.Master.Tasks.GetTaskListResponse[]? taskList = null;
        try
        {
            await serviceForCommands.Managers.MessagesManager.MakeAndSendBaseConnectionMessage(
                                                                                               ChatMessageBuilder.StartingLoadingTasks());
            taskList = await runnerConnectionsService.MasterConnector.MasterApi!.GetTaskList();
        }
        catch(Exception e)
        {
            // The exception is only logged; the user sees the status-refusal message from the null
            // check instead of the error text.
            Logging.RunnerLogger.Error(e);
        }

        if(taskList is null)
        {
            string message = ChatMessageBuilder.ConnectionsStatusNotAllowToExecuteCommand(masterConnectionContactViewModel.Contact.DisplayStyle
                                                                                                                           .DisplayName);

            await serviceForCommands.Managers
                                    .MessagesManager!
                                    .MakeAndSendBaseConnectionMessage(message);
            serviceForCommands.MasterTasksLoading = false;
            return;
        }

        // Entries whose Folder equals the Template folder name are dropped. For example, a list of
        // three tasks with one template yields two impact infos, each carrying the master's
        // display name and Guid.
        var tasks = taskList
                   .Where(ti => ti.Folder != Folders.Template.ToString())
                   .Select(ti => new MasterTaskImpactInfo
                                      {
                                          TaskId = ti.Id,
                                          TaskName = ti.Name,
                                          TaskDescription = ti.Description,
                                          MasterName = masterConnectionContactViewModel.Contact
                                                                                       .DisplayStyle.DisplayName,
                                          MasterGuid = masterConnectionContactViewModel.Contact.Guid
                                      })
                   .ToList();

        // The service's task impact contacts are updated first, and then the master manager
        // refreshes its task impact contacts.
        serviceForCommands.UpdateTaskImpactContacts(tasks);

        await serviceForCommands.Managers.MasterManager!.UpdateMasterTaskImpactContacts();

        await serviceForCommands.Managers.MessagesManager.MakeAndSendBaseConnectionMessage(
                                                                                           ChatMessageBuilder.LoadTasksCommandCompleted());

        // Cleared only after the completion message is sent, so the flag covers the whole load.
        serviceForCommands.MasterTasksLoading = false;
    }

    /// <summary>
    /// The Russian entry is a character chain, while the other languages match whole words.
    /// </summary>
    private void FillTemplates()
    {
        CommandTemplates = new List<CommandTemplate>
        {
            new CommandTemplate("загруз", Language.Russian, CommandTemplateType.CharactersChain),
            new CommandTemplate("load", Language.English, CommandTemplateType.Word),
            new CommandTemplate("cargar", Language.Spanish, CommandTemplateType.Word),
            new CommandTemplate("carregar", Language.Portuguese, CommandTemplateType.Word)
        };
    }

    #endregion
}
