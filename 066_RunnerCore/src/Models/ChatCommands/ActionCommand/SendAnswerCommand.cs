/*
 * Holds the arguments for the chat command that sends an answer to the robot's program. The
 * constructor fills its trigger words and sets an empty SendAnswerArgs, so CommandArgs is never
 * null. CreateArgs or CreateDefaultArgs then replace it with a filled object. Matching uses the
 * Russian and English words as whole words.
 */
using Runner.Core.Arguments;
using Runner.Core.Builders;
using Runner.Core.Contacts;
using Runner.Core.InterfaceOptions;
using Runner.Core.Settings;
using System;
using System.Collections.Generic;

namespace Runner.Core.Models.ChatCommands.ActionCommand
{
    /// <summary>
    /// Конкретная команда для отправки ответа программе робота
    /// </summary>
    public partial class SendAnswerCommand : IChatActionCommand
    {
        /// <summary>
        /// Filled once by the constructor through FillTemplates and not changed by any code shown
        /// here.
        /// </summary>
        public List<CommandTemplate> CommandTemplates { get; private set; }
        public string DefaultCommandText
        {
            // The text is rebuilt by ChatMessageBuilder on each read, and CreateDefaultArgs uses
            // it as the chat message.
            get { return ChatMessageBuilder.SendAnswerToRobotDefaultCommand(); }
        }
        public string UserMessage { get; set; }
        public IChatCommandArgs CommandArgs { get; private set; }

        public SendAnswerCommand()
        {
            FillTemplates();
            // An empty args object keeps CommandArgs from being null before CreateArgs or
            // CreateDefaultArgs is called.
            CommandArgs = new SendAnswerArgs();
        }

        public event EventHandler<UserInterfaceOptions> UserInterfaceStateChanged;

        /// <summary>
        /// Each call replaces the whole args object. additionalArgs is ignored.
        /// </summary>
        public void CreateArgs(string chatMessage, Guid selectedContactGuid, Guid targetContactGuid, List<object> additionalArgs)
        {
            CommandArgs = new SendAnswerArgs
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
            CommandArgs = new SendAnswerArgs
            {
                MessageForChat = DefaultCommandText,
                SourceContactGuid = selectedContact.Guid,
                TargetContactGuid = selectedContact.Guid
            };
        }
        private void FillTemplates()
        {
            CommandTemplates = new List<CommandTemplate>
            {
                new CommandTemplate("ответ", Language.Russian, CommandTemplateType.Word),
                new CommandTemplate("answer", Language.English, CommandTemplateType.Word)
            };
        }
    }
}
