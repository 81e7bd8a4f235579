/*
 * Abstract base for activities that send a user message through a chat manager and expose the
 * reply. It only declares the three shared properties, and derived classes such as SendToAIChat do
 * the sending in Execute.
 */
using VALVINOR;
using VALVINOR.Core.Attributes;
using EVVIVIO.GPT.Engine.Core.Models.Functions;

namespace Activities.AIChat
{
    [LocalizablePath("BasePath", typeof(Properties.Resources))]
    public abstract class BaseSendToAIChat: BaseAiChatActivity
    {
        [LocalizableScreenName("SendToAIChat_ChatManager_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("SendToAIChat_ChatManager_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public ChatManager ChatManager { get; set; }

        /// <summary>
        /// Required, but its empty default is allowed through: SendToAIChat answers a blank message
        /// with a resource text instead of calling the model.
        /// </summary>
        [LocalizableScreenName("SendToAIChat_UserMessage_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("SendToAIChat_UserMessage_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public string UserMessage { get; set; } = string.Empty;

        /// <summary>
        /// Output only, and it starts as an empty string rather than null until a derived Execute
        /// assigns it.
        /// </summary>
        [LocalizableScreenName("SendToAIChat_AssistantAnswer_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("SendToAIChat_AssistantAnswer_Description", typeof(Properties.Resources))]
        [IsOut(true, false)]
        public string AssistantAnswer { get; set; } = string.Empty;
    }
}
