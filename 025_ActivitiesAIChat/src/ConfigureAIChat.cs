/*
 * Activity that creates the ChatManager used by the other chat activities. It checks that an
 * engine is set and turns a non-blank SystemContext into a single system message that starts the
 * history. It then passes the engine, that history, the optional vector database and the fact
 * count to the ChatManager constructor, and exposes the new manager as Result.
 */
using VALVINOR;
using VALVINOR.Core.Attributes;
using Embeddings;
using EVVIVIO.GPT.Engine;
using EVVIVIO.GPT.Engine.Core.Models.Chat;
using System;
using System.Collections.Generic;


namespace Activities.AIChat
{
    [LocalizableScreenName("ConfigureAIChat_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("ConfigureAIChat_Description", typeof(Properties.Resources))]
    [LocalizableRepresentation("ConfigureAIChat_Representation", typeof(Properties.Resources))]
    [PathIndex(140, 60, 10)]
    public class ConfigureAIChat : BaseAiChatActivity
    {
        [LocalizableScreenName("ConfigureAIChat_GPTEngine_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ConfigureAIChat_GPTEngine_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public PIXGPTEngine GPTEngine { get; set; }

        /// <summary>
        /// Optional. When left null, ChatManager.AddFactsFromVectorDB returns without querying
        /// anything.
        /// </summary>
        [LocalizableScreenName("ConfigureAIChat_VectorDB_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ConfigureAIChat_VectorDB_Description", typeof(Properties.Resources))]
        public IVectorDBClient VectorDB { get; set; }

        [LocalizableScreenName("ConfigureAIChat_SystemContext_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ConfigureAIChat_SystemContext_Description", typeof(Properties.Resources))]
        public string SystemContext { get; set; } = string.Empty;

        /// <summary>
        /// Passed unchanged as the number of results requested from the vector database for each
        /// user message, and it has no effect without VectorDB.
        /// </summary>
        [LocalizableScreenName("ConfigureAIChat_NumberOfFactsFromVectorDB_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ConfigureAIChat_NumberOfFactsFromVectorDB_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public int NumberOfFactsFromVectorDB { get; set; } = 3;

        [LocalizableScreenName("ConfigureAIChat_Result_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ConfigureAIChat_Result_Description", typeof(Properties.Resources))]
        [IsOut(true, false)]
        public ChatManager Result { get; set; }

        public override void Execute(int? optionID)
        {
            if (GPTEngine == null)
            {
                // The ChatManager constructor would also reject a null engine with
                // ArgumentNullException. This check raises a localized InvalidOperationException
                // first instead.
                throw new InvalidOperationException(Activities.AIChat.Properties.Resources.ConfigureAIChat_Message_GPTEngineIsNull);
            }

            // A blank or whitespace-only SystemContext gives a null history, so the manager starts
            // empty. Any other text becomes exactly one system message.
            List<ChatMessage>? history = string.IsNullOrWhiteSpace(SystemContext) ? null : new List<ChatMessage>() { ChatMessage.CreateSystemMessage(SystemContext) };

            // Each run replaces Result with a new manager, and the history of a manager from an
            // earlier run does not carry over.
            Result = new ChatManager(
                GPTEngine,
                history,
                VectorDB,
                NumberOfFactsFromVectorDB
                );

        }

    }
}
