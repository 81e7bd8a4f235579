/*
 * Holds one AI chat session: a GPT engine, a message history and an optional vector database used
 * for retrieval. Activities drive it step by step. SendToAIChat adds retrieved facts and the user
 * message, calls CompleteChat and then stores the reply. Function calling goes through
 * SelectFunction, then CaptureFunctionResult. Status records which step of that cycle the session
 * is in.
 */
using System.Runtime.Serialization;

using EVVIVIO.GPT.Engine;
using EVVIVIO.GPT.Engine.Core.Models.Chat;
using EVVIVIO.GPT.Engine.Core.Models.Functions;
using Embeddings;
using Activities.AIChat.Core;
using System.Threading;
using Embeddings.Models;
using GPT.Core.Models;

namespace Activities.AIChat
{
    [DataContract]
    public class ChatManager
    {
        /// <summary>
        /// The history lives in a HistoryManager built from the optional initial list, and callers
        /// reach it only through the methods of this class.
        /// </summary>
        private HistoryManager History { get; }

        public PIXGPTEngine GPTEngine { get; }

        public IVectorDBClient VectorDB { get; }

        public int NumberOfFactsFromVectorDB { get; }

        /// <summary>
        /// Not set by the constructor, so it keeps the enum's default value until SelectFunction,
        /// CaptureFunctionResult or CompleteChat assigns it.
        /// </summary>
        public ChatManagerStatus Status { get; internal set; }

        /// <summary>
        /// Holds the text last passed to CaptureFunctionResult, and is empty until then.
        /// </summary>
        internal string LastFunctionCallResult { get; private set; } = string.Empty;

        public ChatManager(
            PIXGPTEngine gptEngine,
            List<ChatMessage>? history = null,
            IVectorDBClient? vectorDB = null,
            int numberOfFactsFromVectorDB = 3)
        {
            if (gptEngine == null)
            {
                throw new ArgumentNullException(nameof(gptEngine), "GPT enginу can't be null!");
            }

            GPTEngine = gptEngine;
            History = new HistoryManager(history);
            VectorDB = vectorDB;
            NumberOfFactsFromVectorDB = numberOfFactsFromVectorDB;

        }

        public async Task<SelectedFunction> SelectFunction(List<Function> functions, CancellationToken cancellationToken = default)
        {
            // A null or empty list throws before the engine is called, and Status stays unchanged.
            if (functions == null || functions.Count == 0)
            {
                throw new ArgumentOutOfRangeException(nameof(functions), "No functions defined in chat");
            }

            SelectedFunction selectedFunction = await GPTEngine.SelectFunction(History.GetHistory(), functions, cancellationToken);
            // Status changes only after the engine call returns. If that call throws, Status keeps
            // its earlier value.
            Status = ChatManagerStatus.WaitFunctionResult;
            return selectedFunction;
        }

        public void CaptureFunctionResult(string functionResult)
        {
            Status = ChatManagerStatus.CapturedFunctionResult;
            LastFunctionCallResult = functionResult;
        }

        public async Task<string> CompleteChat(CancellationToken cancellationToken = default)
        {
            // Status is reset to Base before the request, so it is Base even when the engine call
            // then fails.
            Status = ChatManagerStatus.Base;
            // The whole current history is sent with Temperature 0, which asks the model for its
            // least random reply.
            return await GPTEngine.CompleteChat(
                History.GetHistory(),
                new GPT.Core.Models.GPTQueryOptions() { Temperature = 0 },
                cancellationToken
                );
        }

        public async Task AddFactsFromVectorDB(string queryText, CancellationToken cancellationToken)
        {
            // Retrieval is skipped without error when no vector database was configured or the
            // query is blank.
            if (VectorDB == null)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(queryText))
            {
                return;
            }

            // NumberOfFactsFromVectorDB, 3 by default, is passed as the number of results
            // requested.
            List<VectorDBQueryResult>? result = await VectorDB.Query(queryText, NumberOfFactsFromVectorDB, cancellationToken);

            if (result != null && result.Any())
            {
                // The content of each hit is wrapped between [RETRIEVED INFORMATION] and
                // [/RETRIEVED INFORMATION] markers. A null or empty result adds nothing.
                IEnumerable<string> messages = result.Select(x => "[RETRIEVED INFORMATION] " + x.Content + " [/RETRIEVED INFORMATION]");
                History.AddRagsToHistory(messages);
            }
        }

        public void AddToHistory (ChatMessage chatMessage, bool isTemporary = false)
        {
            History.AddToHistory(chatMessage, isTemporary);
        }

        public void RemoveMessage(ChatMessage chatMessage)
        {
            History.RemoveMessage(chatMessage);
        }

        public void RemoveTemporaryMessages ()
        {
            History.RemoveTemporaryMessages();
        }
    }
}
