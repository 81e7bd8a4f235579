/*
 * Starts the robot on a task contact chosen in a chat. CreateArgs or CreateDefaultArgs must run
 * before Execute, because the constructor leaves CommandArgs null. Execute hides the command list,
 * finds the target contact and answers in chat when the contact is a runner, is not a task, or
 * cannot start. For a task that can start, it deals with a busy robot and collects the project
 * file and parameters. It then routes start, stop and task messages to the right chats and
 * histories and starts the robot through RobotManager. Activity events are removed afterwards
 * whether or not the start succeeds.
 */
using ObsaNex.Nuget;
using Robot.Core;
using Robot.Core.EventArgs;
using Robot.Core.Impl.SerializationTypes;
using Runner.ActivitiesCommunication;
using Runner.Core.Arguments;
using Runner.Core.Builders;
using Runner.Core.Contacts;
using Runner.Core.Contacts.Tasks;
using Runner.Core.InterfaceOptions;
using Runner.Core.Localization;
using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.RobotLaunch;
using Runner.Core.Services;
using Runner.Core.Services.CommandExecutionService;
using Runner.Core.Settings;
using Runner.Core.ViewModels;
using Runner.Core.ViewModels.Contacts;
using Runner.Core.ViewModels.Contacts.Runner;
using Runner.Core.ViewModels.Contacts.Tasks;
using Runner.Logging;
using Splat;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
// ReSharper disable PossibleNullReferenceException

namespace Runner.Core.Models.ChatCommands.ActionCommand
{
    public class StartTaskCommand : IChatActionCommand
    {
        /// <summary>
        /// Overwritten on every Execute before it is raised through UserInterfaceStateChanged.
        /// </summary>
        private UserInterfaceOptions _userInterfaceOptions;
        public List<CommandTemplate> CommandTemplates { get; private set; }
        public string DefaultCommandText
        {
            get { return ChatMessageBuilder.StartRobotDefultCommand(); }
        }
        /// <summary>
        /// Stays null until CreateArgs or CreateDefaultArgs has run.
        /// </summary>
        public IChatCommandArgs CommandArgs { get; private set; }

        public StartTaskCommand()
        {
            FillTemplates();
        }

        public event EventHandler<UserInterfaceOptions> UserInterfaceStateChanged;

        public async Task Execute(ICommandExecutionService serviceForCommands)
        {
            // Setting AreVisibleCommands to false hides the command list for this chat while the
            // command runs. Nothing in this method shows it again.
            _userInterfaceOptions = new UserInterfaceOptions { AreVisibleCommands = false };
            UserInterfaceStateChanged?.Invoke(this, _userInterfaceOptions);
            // This is a direct cast, so args of another type throw InvalidCastException. A null
            // CommandArgs passes the cast and fails on the next line.
            var args = (StartTaskArgs)CommandArgs;
            var targetContact = serviceForCommands.Services.ContactSearchingService.GetContactByGuid(args.TargetContactGuid);

            // A runner contact is not a task. The raw message is echoed, logged as an error and
            // answered with the TaskNotFound error, and nothing starts.
            if (targetContact is RunnerContactViewModel)
            {
                await serviceForCommands.Managers.MessagesManager.MakeAndSendUserMessage(args.MessageForChat, MessageReceiverContactType.Current);
                RunnerLogger.Error(args.MessageForChat);
                await serviceForCommands.Managers.MessagesManager.MakeAndSendErrorMessage(ChatMessageBuilder.TaskNotFound(), MessageReceiverContactType.Current, true);
                return;
            }

            // With `as`, any contact that is not a TaskContactViewModel becomes null and goes to
            // the final else branch.
            var taskContactViewModel = targetContact as TaskContactViewModel;

            if (taskContactViewModel is not null)
            {
                if (taskContactViewModel.CanStartTask)
                {
                    // Only the accepted path echoes the message with the command prefix. The
                    // rejecting branches echo it unchanged.
                    await serviceForCommands.Managers.MessagesManager.MakeAndSendUserMessage(ChatMessageBuilder.CommandPrefix() + args.MessageForChat, MessageReceiverContactType.Current);

                    // If the robot is busy and a busy contact's name is found, the user is told
                    // and nothing starts. If no name is found, the running robot is stopped with
                    // StopAsync(true) and the start goes on.
                    if (serviceForCommands.Managers.RobotManager.Robot != null && serviceForCommands.Managers.RobotManager.Robot.IsBusy)
                    {
                        string busyContactDisplayName = serviceForCommands.Services.ContactSearchingService.FindBusyContactDisplayName();

                        if (!string.IsNullOrEmpty(busyContactDisplayName))
                        {
                            await serviceForCommands.Managers.MessagesManager.MakeAndSendRobotIsBusyMessage(busyContactDisplayName);
                            return;
                        }

                        await serviceForCommands.Managers.RobotManager.Robot.StopAsync(true);
                    }

                    // Any task view model that is not a LocalTaskContactViewModel is handled as a
                    // MasterTaskContactViewModel to read its project file.
                    string projectFilename = string.Empty;

                    if (taskContactViewModel is LocalTaskContactViewModel localViewModel)
                    {
                        projectFilename = localViewModel.Contact.ProjectFilename;
                    }
                    else
                    {
                        projectFilename = (taskContactViewModel as MasterTaskContactViewModel).Contact.ProjectFilename;
                    }

                    var parameter = string.Empty;
                    // The parameter service is optional in the Splat locator. Without it the
                    // parameter string stays empty. A null Contact or Paths passes a null path to
                    // the service.
                    var parameterService = Locator.Current.GetService<IParameterService>();

                    if (parameterService is not null)
                        parameter = await parameterService.GetParameterStringForRobotAsync(taskContactViewModel.Contact?.Paths?.ContactPath);

                    // IsZipped uses an ordinal, case-sensitive comparison of the extension. For
                    // example, "flow.zip" gives true, while "flow.ZIP" and "flow" give false.
                    var startRobotArgs = new StartRobotEventArgs
                    {
                        PathToFile = projectFilename,
                        RobotStartedBy = RobotStartedBy.Runner,
                        IsZipped = Path.GetExtension(projectFilename) == ".zip",
                        Parameters = parameter
                    };

                    // The source contact and chat both come from SourceContactGuid and are needed
                    // below to build the start and stop receivers.
                    var sourceContact = serviceForCommands.Services.ContactSearchingService.GetContactByGuid(args.SourceContactGuid);

                    var sourceChat = serviceForCommands.Services.ContactSearchingService.GetChatByGuid(args.SourceContactGuid);

                    // If either one is missing, an error is sent and the robot is not started.
                    if (sourceChat is null || sourceContact is null)
                    {
                        await serviceForCommands.Managers.MessagesManager.MakeAndSendErrorMessage(Localization.Resources.ChatMessageBuilder_NotFoundScriptMessage, MessageReceiverContactType.Current, true);
                        return;
                    }

                    // The robot manager's log queue is drained before any message receivers are
                    // replaced below.
                    await serviceForCommands.Managers.RobotManager.WaitForEmptyLogsQueue();

                    // Messages tagged RobotStartSource will now go to the source chat and to the
                    // source contact's history.
                    serviceForCommands.Managers.MessagesManager.MessagesSender.SetNewReceiversForContactType(
                        new List<IMessageReceiver>
                        {
                            new ChatMessageReceiver(sourceChat, MessageReceiverContactType.RobotStartSource),
                            new HistoryMessageReceiver(sourceContact.Contact, MessageReceiverContactType.RobotStartSource)
                        },
                        MessageReceiverContactType.RobotStartSource);

                    // Messages tagged RobotStopSource are sent to the same source chat and
                    // history, so later stop notices reach the chat that started the run.
                    serviceForCommands.Managers.MessagesManager.MessagesSender.SetNewReceiversForContactType(
                        new List<IMessageReceiver>
                        {
                            new ChatMessageReceiver(sourceChat, MessageReceiverContactType.RobotStopSource),
                            new HistoryMessageReceiver(sourceContact.Contact, MessageReceiverContactType.RobotStopSource)
                        },
                        MessageReceiverContactType.RobotStopSource);

                    // Task-tagged messages go to the target task's own chat and history. The chat
                    // is looked up by TargetContactGuid.
                    var chatViewModel = serviceForCommands.Services.ContactSearchingService.GetChatByGuid(args.TargetContactGuid);
                    serviceForCommands.Managers.MessagesManager.MessagesSender.SetNewReceiversForContactType(
                        new List<IMessageReceiver> { new ChatMessageReceiver(chatViewModel, MessageReceiverContactType.Task), new HistoryMessageReceiver(taskContactViewModel.Contact, MessageReceiverContactType.Task) },
                        MessageReceiverContactType.Task);

                    // The HTTP client gets the master's bearer token and base URL only when a
                    // master connector and an HTTP client service both exist. Otherwise it is left
                    // as it was.
                    var connectionService = Locator.Current.GetService<IRunnerConnectionsService>();
                    var httpClientService = Locator.Current.GetService<ObsaNex.Nuget.IHttpClientService>();

                    if (connectionService.MasterConnector is not null && httpClientService is not null)
                    {
                        httpClientService.SetBearerToken(connectionService.MasterConnector.AccessToken);
                        httpClientService.SetBaseUrl(connectionService.MasterConnector.Uri.AbsoluteUri);
                    }

                    // The finally block runs RemoveActivityEvents for the same RobotExtended even
                    // if StartRobot throws.
                    try
                    {
                        // This call needs the concrete CommandExecutionService.
                        // InitializeActivityConnection returns the communication server handed to
                        // StartRobot.
                        var communicationServer = (serviceForCommands as CommandExecutionService).InitializeActivityConnection(taskContactViewModel, sourceContact);
                        // The flag is true when FindConnectedContactDisplayName returns a name
                        // that is not blank or whitespace.
                        var taskWithAdditionalActionMade = !string.IsNullOrWhiteSpace(serviceForCommands.Services.ContactSearchingService.FindConnectedContactDisplayName());
                        await serviceForCommands.Managers.RobotManager.StartRobot(taskContactViewModel, startRobotArgs, args.RobotExtended, communicationServer, taskWithAdditionalActionMade);
                    }
                    finally
                    {
                        (serviceForCommands as CommandExecutionService).RemoveActivityEvents(args.RobotExtended);
                    }
                }
                else
                {
                    // The task exists but its status does not allow a start, so the raw message is
                    // echoed and an error naming the contact is sent.
                    await serviceForCommands.Managers.MessagesManager.MakeAndSendUserMessage(args.MessageForChat, MessageReceiverContactType.Current);
                    await serviceForCommands.Managers.MessagesManager.MakeAndSendErrorMessage(ChatMessageBuilder.TaskStatusNotAllowToExecuteCommand(targetContact.DisplayName), MessageReceiverContactType.Current, true);
                }
            }
            else
            {
                // The contact is not a task, so the raw message is echoed and the reply comes as a
                // runner message, not an error.
                await serviceForCommands.Managers.MessagesManager.MakeAndSendUserMessage(args.MessageForChat, MessageReceiverContactType.Current);
                await serviceForCommands.Managers.MessagesManager.MakeAndSendRunnerMessage(ChatMessageBuilder.ContactTypeNotAllowToExecuteCommand(targetContact.DisplayName));
            }
        }

        /// <summary>
        /// Each call replaces the args with a new object and then scans the extra arguments for a
        /// robot extension.
        /// </summary>
        public void CreateArgs(string chatMessage, Guid selectedContactGuid, Guid taskContactGuid, List<object> additionalArguments)
        {
            CommandArgs = new StartTaskArgs
            {
                MessageForChat = chatMessage,
                SourceContactGuid = selectedContactGuid,
                TargetContactGuid = taskContactGuid
            };

            AddAdditionalArguments(additionalArguments);
        }

        /// <summary>
        /// Source and target both use the selected contact's Guid. Extra arguments are scanned the
        /// same way as in CreateArgs.
        /// </summary>
        public void CreateDefaultArgs(IContact selectedContact, List<object> additionalArguments)
        {
            CommandArgs = new StartTaskArgs
            {
                MessageForChat = DefaultCommandText,
                SourceContactGuid = selectedContact.Guid,
                TargetContactGuid = selectedContact.Guid
            };

            AddAdditionalArguments(additionalArguments);
        }

        /// <summary>
        /// Добавляет до аргументов расширение для робота
        /// </summary>
        /// <param name="additionalArguments">Аргументы для команды</param>
        private void AddAdditionalArguments(List<object>? additionalArguments)
        {
            // A null list is skipped, so RobotExtended stays unset.
            if (additionalArguments is not null)
            {
                foreach (var arg in additionalArguments)
                {
                    // Each IRobotExtended element overwrites the one before, so the last one wins.
                    // Other types are ignored. For example, [text, extA, extB] gives extB.
                    if (arg is IRobotExtended robotExtended)
                    {
                        ((StartTaskArgs)CommandArgs!).RobotExtended = robotExtended;
                    }
                }
            }
        }

        /// <summary>
        /// Word entries are whole words, while CharactersChain entries are fragments or phrases
        /// such as "запус" and "turn on". "iniciar" is listed for both Spanish and Portuguese.
        /// </summary>
        private void FillTemplates()
        {
            CommandTemplates = new List<CommandTemplate>();

            CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new List<string> { "старт", "начни", "поехали", "начинай", "погнали" }, Language.Russian, CommandTemplateType.Word));

            CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new List<string> { "запус", "вкл" }, Language.Russian, CommandTemplateType.CharactersChain));

            CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new List<string> { "launch", "begin", "start", "go", "enable", "run" }, Language.English, CommandTemplateType.Word));

            CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new List<string> { "turn on" }, Language.English, CommandTemplateType.CharactersChain));

            CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new List<string> { "lanzar", "comenzar", "iniciar", "encender", "activar", "ejecutar" }, Language.Spanish, CommandTemplateType.Word));

            CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new List<string> { "lançar", "iniciar", "começar", "ligar", "ativar", "habilitar", "executar" }, Language.Portuguese, CommandTemplateType.Word));
        }
    }
}
