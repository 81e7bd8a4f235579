/*
 * Stops the robot when a chat asks to stop the task it is running. The constructor fills the
 * trigger words and sets empty StopTaskArgs, which CreateArgs or CreateDefaultArgs replace.
 * Execute hides the command list and finds the target contact. It answers with a runner message
 * when the contact is not a task or its status does not allow a stop. For a stoppable task it
 * echoes the command and reports when the robot is missing or idle. Otherwise it routes stop
 * messages to the source chat and stops the robot, but only when the robot manager's current task
 * is the target.
 */
using Runner.Core.Arguments;
using Runner.Core.Builders;
using Runner.Core.Contacts;
using Runner.Core.InterfaceOptions;
using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.Services.CommandExecutionService;
using Runner.Core.Settings;
using Runner.Core.ViewModels.Contacts;
using Runner.Core.ViewModels.Contacts.Tasks;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Runner.Core.Models.ChatCommands.ActionCommand
{
    public class StopTaskCommand : IChatActionCommand
    {
        /// <summary>
        /// Overwritten on every Execute before it is raised.
        /// </summary>
        private UserInterfaceOptions _userInterfaceOptions;
        public List<CommandTemplate> CommandTemplates { get; private set; }
        public string DefaultCommandText
        {
            get { return ChatMessageBuilder.StopRobotDefaultCommand(); }
        }
        public IChatCommandArgs CommandArgs { get; private set; }

        public StopTaskCommand()
        {
            FillTemplates();
            // An empty args object means CommandArgs is not null before CreateArgs or
            // CreateDefaultArgs.
            CommandArgs = new StopTaskArgs();
        }

        public event EventHandler<UserInterfaceOptions> UserInterfaceStateChanged;

        public async Task Execute(ICommandExecutionService serviceForCommands)
        {
            // Hides the chat's command list while the command runs.
            _userInterfaceOptions = new UserInterfaceOptions { AreVisibleCommands = false };
            UserInterfaceStateChanged?.Invoke(this, _userInterfaceOptions);
            // CommandArgs must be a StopTaskArgs. For any other type `as` gives null, and reading
            // the Guid on the next line throws.
            var args = CommandArgs as StopTaskArgs;
            var targetContact = serviceForCommands.Services.ContactSearchingService.GetContactByGuid(args.TargetContactGuid);
            // A contact that is not a TaskContactViewModel becomes null and goes to the final else
            // branch.
            var taskContactViewModel = targetContact as TaskContactViewModel;

            if (taskContactViewModel is not null)
            {
                if (taskContactViewModel.CanStopTask)
                {
                    // Only this accepted path echoes the message with the command prefix.
                    await serviceForCommands.Managers.MessagesManager.MakeAndSendUserMessage(ChatMessageBuilder.CommandPrefix() + args.MessageForChat, MessageReceiverContactType.Current);

                    // If there is no robot, or it is not busy, the user hears that the robot is
                    // free and nothing is stopped.
                    if (serviceForCommands.Managers.RobotManager.Robot is null || !serviceForCommands.Managers.RobotManager.Robot.IsBusy)
                    {
                        await serviceForCommands.Managers.MessagesManager.MakeAndSendRobotIsFreeMessage();
                        return;
                    }

                    // The source contact and chat come from SourceContactGuid and are used as-is
                    // to build the stop receivers.
                    var sourceContact = serviceForCommands.Services.ContactSearchingService.GetContactByGuid(args.SourceContactGuid);

                    var sourceChat = serviceForCommands.Services.ContactSearchingService.GetChatByGuid(args.SourceContactGuid);

                    // Messages tagged RobotStopSource now go to the source chat and to the source
                    // contact's history, before the stop is requested.
                    serviceForCommands.Managers.MessagesManager.MessagesSender.SetNewReceiversForContactType(
                        new List<IMessageReceiver>
                        {
                            new ChatMessageReceiver(sourceChat, MessageReceiverContactType.RobotStopSource),
                            new HistoryMessageReceiver(sourceContact.Contact, MessageReceiverContactType.RobotStopSource)
                        },
                        MessageReceiverContactType.RobotStopSource);

                    if (taskContactViewModel is not null)
                    {
                        // The robot manager's current task Guid must equal the target. For
                        // example, if the robot runs task A and the user asks to stop task B, the
                        // user is told that B was not started and A keeps running.
                        if (serviceForCommands.Managers.RobotManager.TaskContactViewModel.ContactGuid.Equals(args.TargetContactGuid))
                        {
                            await serviceForCommands.Managers.RobotManager.StopRobotAsync();

                        }
                        else
                        {
                            await serviceForCommands.Managers.MessagesManager.MakeAndSendRobotWasNotStartedMessage(taskContactViewModel.DisplayName);
                            return;

                        }
                    }


                }
                else
                {
                    // The task's status does not allow a stop, so the raw message is echoed and a
                    // runner message names the contact.
                    await serviceForCommands.Managers.MessagesManager.MakeAndSendUserMessage(args.MessageForChat, MessageReceiverContactType.Current);
                    await serviceForCommands.Managers.MessagesManager.MakeAndSendRunnerMessage(ChatMessageBuilder.TaskStatusNotAllowToExecuteCommand(targetContact.DisplayName));
                }
            }
            else
            {
                // The contact is not a task, so the raw message is echoed and a runner message
                // names the contact.
                await serviceForCommands.Managers.MessagesManager.MakeAndSendUserMessage(args.MessageForChat, MessageReceiverContactType.Current);
                await serviceForCommands.Managers.MessagesManager.MakeAndSendRunnerMessage(ChatMessageBuilder.ContactTypeNotAllowToExecuteCommand(targetContact.DisplayName));
            }
        }

        /// <summary>
        /// Each call replaces the args. additionalArgs is ignored.
        /// </summary>
        public void CreateArgs(string chatMessage, Guid selectedContactGuid, Guid targetContactGuid, List<object> additionalArgs)
        {
            CommandArgs = new StopTaskArgs
            {
                MessageForChat = chatMessage,
                SourceContactGuid = selectedContactGuid,
                TargetContactGuid = targetContactGuid
            };
        }

        /// <summary>
        /// Source and target both take the selected contact's Guid, so selectedContact must not be
        /// null.
        /// </summary>
        public void CreateDefaultArgs(IContact selectedContact, List<object> additionalArgs)
        {
            CommandArgs = new StopTaskArgs
            {
                MessageForChat = DefaultCommandText,
                SourceContactGuid = selectedContact.Guid,
                TargetContactGuid = selectedContact.Guid
            };
        }

        /// <summary>
        /// Word entries are whole words, while CharactersChain entries are fragments or phrases
        /// such as "останов" and "turn off". "parar", "finalizar" and "terminar" are listed for
        /// both Spanish and Portuguese.
        /// </summary>
        private void FillTemplates()
        {
            CommandTemplates = new List<CommandTemplate>();

            CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new List<string> { "стоп", "закончи", "конец", "заверши", "стой" }, Language.Russian, CommandTemplateType.Word));

            CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new List<string> { "останов", "выкл" }, Language.Russian, CommandTemplateType.CharactersChain));

            CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new List<string> { "stop", "end", "finish", "disable" }, Language.English, CommandTemplateType.Word));

            CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new List<string> { "turn off" }, Language.English, CommandTemplateType.CharactersChain));

            CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new List<string> { "parar", "finalizar", "terminar", "apagar", "desactivar", "detener" }, Language.Spanish, CommandTemplateType.Word));

            CommandTemplates.AddRange(CommandTemplate.CreateTemplates(new List<string> { "parar", "finalizar", "terminar", "desligar", "desativar" }, Language.Portuguese, CommandTemplateType.Word));
        }
    }
}
