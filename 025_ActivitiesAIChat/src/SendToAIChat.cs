/*
 * Runs one chat turn synchronously. It adds vector database facts for the message, appends the
 * user message, asks the engine for a completion, stores the reply in history and then removes
 * temporary messages.
 */
using VALVINOR;
using VALVINOR.Core.Attributes;
using System;

namespace Activities.AIChat
{
    [LocalizableScreenName("SendToAIChat_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("SendToAIChat_Description", typeof(Properties.Resources))]
    [LocalizableRepresentation("SendToAIChat_Representation", typeof(Properties.Resources))]
    [PathIndex(140, 60, 20)]
    public class SendToAIChat : BaseSendToAIChat
    {
        public override void Execute(int? optionID)
        {
            if (ChatManager == null)
            {
                throw new InvalidOperationException(Activities.AIChat.Properties.Resources.BaseSendToAIChat_Message_ChatManagerIsNull);
            }

            // A blank message gets a resource text as the answer, and neither the history nor the
            // model is touched.
            if (string.IsNullOrWhiteSpace(UserMessage))
            {
                AssistantAnswer = Activities.AIChat.Properties.Resources.BaseSendToAIChat_Message_UserMessageIsEmpty;
                return;
            }

            // Facts are fetched before the user message is added. Blocking with Wait and Result
            // keeps Execute synchronous, so a failure inside the task surfaces as an
            // AggregateException.
            ChatManager.AddFactsFromVectorDB(UserMessage, CancellationToken).Wait();

            ChatManager.AddToHistory(EVVIVIO.GPT.Engine.Core.Models.Chat.ChatMessage.CreateUserMessage(UserMessage));

            AssistantAnswer = ChatManager.CompleteChat(CancellationToken).Result;

            ChatManager.AddToHistory(EVVIVIO.GPT.Engine.Core.Models.Chat.ChatMessage.CreateAssistantMessage(AssistantAnswer));

            // Runs last, after the reply is in history, and is skipped if any earlier step throws.
            ChatManager.RemoveTemporaryMessages();
        }
    }
}
