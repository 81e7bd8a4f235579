using Runner.ActivitiesCommunication;
using Runner.Core.Arguments;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.Services.CommandExecutionService;

namespace Runner.Core.Models.ChatCommands.ActionCommand
{
    public partial class SendAnswerCommand
    {
        /// <summary>
        /// Sends the chat text as the answer to the running robot's open question, and echoes it in the chat.
        /// </summary>
        public async Task Execute(ICommandExecutionService serviceForCommands)
        {
            var args = (SendAnswerArgs)CommandArgs;
            var server = CommunicatorActivityServerFactory.GetServer();
            await serviceForCommands.Managers.MessagesManager.MakeAndSendUserMessage(args.MessageForChat, MessageReceiverContactType.Current);
            server?.Send(new CommunicatorMessage { Text = UserMessage ?? args.MessageForChat, TypeMessage = "InputBox" });
        }
    }
}
