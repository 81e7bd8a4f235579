/*
 * Runs one chat turn as a workflow activity in which the model picks among the configured
 * functions plus two built-in ones: a direct reply, and a retrieval step that is offered only when
 * a vector store exists. Execute reads the shared ChatManager status. In Base it records the user
 * message, asks the model to select a function, may fetch retrieval facts and select again, then
 * either finishes the answer or stores the chosen external function with its arguments. Next
 * branches to the OnFunctionCall child with that stored selection while the status is
 * WaitFunctionResult, and continues normally in Base. On a later run in CapturedFunctionResult,
 * Execute turns the function's result into the final answer; both finishing paths save the answer,
 * reset the status to Base and drop temporary messages.
 */
using Activities.AIChat.Core;
using VALVINOR.Core.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using Activities.AIChat.Properties;
using InvalidOperationException = System.InvalidOperationException;
using EVVIVIO.GPT.Engine.Core.Models.Functions;
using VALVINOR.Engine.ControlActions;

namespace Activities.AIChat
{
    [LocalizableScreenName(nameof(Resources.SendToAIChatWithFunctions_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.SendToAIChatWithFunctions_Description), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.SendToAIChatWithFunctions_Representation), typeof(Resources))]
    [IsManager(true)]
    [Childs(typeof(OnFunctionCall))]
    [PathIndex(140, 60, 40)]
    public class SendToAIChatWithFunctions : BaseSendToAIChat
    {
        #region properties
        /// <summary>
        /// Built-in function that is always appended last, letting the model answer directly; its
        /// single "response" argument becomes AssistantAnswer. The argument type string is
        /// "System.String".
        /// </summary>
        private readonly Function _writeToUser = new()
        {
            Name = "response_to_user",
            Description = "Final respond conversationally if no other tools should be called for a given query.",
            Arguments = new List<FunctionArgument>
            {
                new()
                {
                    Name = "response",
                    Description = "Conversational response to the user.",
                    IsRequired = true,
                    Type = typeof(string).ToString()
                }
            }
        };

        /// <summary>
        /// Built-in retrieval function, offered only when ChatManager.VectorDB is set; its "query"
        /// argument is passed to AddFactsFromVectorDB.
        /// </summary>
        private readonly Function _moreInformation = new Function()
        {
            Name = "rag_answer_generator",
            Description = "This tool is designed for answering detailed or specialized questions by retrieving relevant documents and generating responses using RAG. For straightforward queries, a direct answer should be preferred.",
            Arguments = new List<FunctionArgument>
            {
                new()
                {
                    Name = "query",
                    Description =
                        "The user's question or query that requires an answer.",
                    IsRequired = true,
                    Type = typeof(string).ToString()
                }
            }
        };

        /// <summary>
        /// Written in Execute and read in Next, so the chosen external function and its arguments
        /// survive between the two calls on this instance.
        /// </summary>
        private SelectedFunctionWithArguments _selectedFunctionWithArguments;
        #endregion

        [LocalizableScreenName(nameof(Resources.SendToAIChatWithFunctions_Functions_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SendToAIChatWithFunctions_Functions_Description), typeof(Resources))]
        [IsRequired(true)]
        public List<Function>? Functions { get; set; }

        public override void Execute(int? optionID)
        {
            if (ChatManager == null)
            {
                throw new InvalidOperationException(Resources.BaseSendToAIChat_Message_ChatManagerIsNull);
            }

            if (Functions == null || !Functions.Any())
            {
                throw new InvalidOperationException(Resources.SendToAIChatWithFunctions_Message_FunctionsIsEmpty);
            }

            // A blank message returns early without touching history or status, so Next acts on
            // whatever status is already set.
            if (string.IsNullOrWhiteSpace(UserMessage))
            {
                AssistantAnswer = Resources.BaseSendToAIChat_Message_UserMessageIsEmpty;
                return;
            }

            switch (ChatManager.Status)
            {
                case ChatManagerStatus.Base:
                    ChatManager.AddToHistory(EVVIVIO.GPT.Engine.Core.Models.Chat.ChatMessage.CreateUserMessage(UserMessage));

                    // Define functions to select from one of them
                    var localFunctions = new List<Function>(Functions);
                    // localFunctions is a copy, so adding and later removing the built-ins never
                    // changes the configured Functions list.
                    if (ChatManager.VectorDB != null)
                    {
                        localFunctions.Add(_moreInformation);
                    }
                    localFunctions.Add(_writeToUser);

                    // ask AI with localFunctions
                    var selectFunctionResult = ChatManager.SelectFunction(localFunctions, CancellationToken).Result;

                    // find the function
                    var selectedFunction = MatchFunction(localFunctions, selectFunctionResult);

                    // if AI chooses MoreInformation, which is an inner function handled here
                    if (selectedFunction == _moreInformation)
                    {
                        var argumentName = _moreInformation.Arguments.First().Name;
                        // The argument key is matched ignoring case, so "Query" from the model
                        // still matches "query".
                        var queryArgument = selectFunctionResult.Arguments.FirstOrDefault(x => x.Key.Equals(argumentName, StringComparison.OrdinalIgnoreCase));
                        ChatManager.AddFactsFromVectorDB(queryArgument.Value,  CancellationToken).Wait();

                        // get the new SelectedFunction
                        localFunctions.Remove(_moreInformation);
                        // The retrieval function has been removed, so this second selection cannot
                        // request retrieval again; each turn gets at most one retrieval round.
                        selectFunctionResult = ChatManager.SelectFunction(localFunctions, CancellationToken).Result;
                        selectedFunction = MatchFunction(localFunctions, selectFunctionResult);
                    }

                    //if matched function from AI is 'WriteToUser' or matching failed (not AI fault but activity coding fault) then Complete Chat and return result 
                    if (selectedFunction == _writeToUser || selectedFunction == null)
                    {
                        if (selectedFunction == _writeToUser)
                        {
                            var argumentName = _writeToUser.Arguments.First().Name;
                            var queryArgument = selectFunctionResult.Arguments.FirstOrDefault(x => x.Key.Equals(argumentName, StringComparison.OrdinalIgnoreCase));
                            AssistantAnswer = queryArgument.Value;
                        }

                        // If the direct reply was blank, or AssistantAnswer is still blank here, a
                        // plain completion over the history supplies the answer instead.
                        if (string.IsNullOrWhiteSpace(AssistantAnswer))
                        {
                            AssistantAnswer = ChatManager.CompleteChat(CancellationToken).Result;
                        }
                        // The answer is stored as a permanent message before the temporary ones
                        // are removed. Base status makes Next continue instead of branching.
                        ChatManager.AddToHistory(EVVIVIO.GPT.Engine.Core.Models.Chat.ChatMessage.CreateAssistantMessage(AssistantAnswer));
                        ChatManager.Status = ChatManagerStatus.Base;
                        ChatManager.RemoveTemporaryMessages();
                        return;
                    }

                    //if selected function is from external functions then log function call and arguments 
                    var logMessage = string.Format(Resources.SendToAIChatWithFunctions_Message_LogCallingFunction, selectFunctionResult.Function);
                    // The null-conditional check makes a null argument list compare as false, so
                    // only the function name is logged.
                    if (selectFunctionResult.Arguments?.Count > 0)
                    {
                        var argumentsList = string.Join(", ", selectFunctionResult.Arguments.Select(kvp => $"{kvp.Key}: {kvp.Value}"));
                        logMessage += $" {string.Format(Resources.SendToAIChatWithFunctions_Message_LogCallingFunctionWithArguments, argumentsList)}";
                    }
                    Logger.Write(NLog.LogLevel.Debug, logMessage);
                    var message = $"#Thinking (Calling inner function: {selectFunctionResult.Function})";
                    // The thinking note is flagged temporary, so the RemoveTemporaryMessages call
                    // that ends the turn removes it.
                    ChatManager.AddToHistory(EVVIVIO.GPT.Engine.Core.Models.Chat.ChatMessage.CreateAssistantMessage(message), true);
                    _selectedFunctionWithArguments = new SelectedFunctionWithArguments
                    {
                        SelectedFunction = selectedFunction,
                        Arguments = selectFunctionResult.Arguments,
                    };
                    break;
                // Reaching Execute still in WaitFunctionResult means the function branch returned
                // without capturing a result. The status is reset before throwing so the next run
                // starts fresh in Base.
                case ChatManagerStatus.WaitFunctionResult:
                    ChatManager.Status = ChatManagerStatus.Base;
                    throw new InvalidOperationException(Resources.SendToAIChatWithFunctions_Message_ResponseFromFunctionNotReceived);
                case ChatManagerStatus.CapturedFunctionResult:
                    // The captured function result is added as a temporary assistant note that
                    // ends in "Final answer:", so the completion that follows is led to write the
                    // answer from that result.
                    var functionResultMessage = $"#Thinking (Function call result: {ChatManager.LastFunctionCallResult}). Final answer:";
                    ChatManager.AddToHistory(EVVIVIO.GPT.Engine.Core.Models.Chat.ChatMessage.CreateAssistantMessage(functionResultMessage), true);
                    AssistantAnswer = ChatManager.CompleteChat(CancellationToken).Result;
                    ChatManager.AddToHistory(EVVIVIO.GPT.Engine.Core.Models.Chat.ChatMessage.CreateAssistantMessage(AssistantAnswer));
                    // The status returns to Base here, so Next continues and the next run starts a
                    // fresh turn.
                    ChatManager.Status = ChatManagerStatus.Base;
                    ChatManager.RemoveTemporaryMessages();
                    break;
            }
        }

        /// <summary>
        /// Returns null when the list is empty or null or when there is no selection; Execute
        /// treats null like a direct reply and completes the chat.
        /// </summary>
        private static Function? MatchFunction(IEnumerable<Function> finalFunctions, SelectedFunction selectedFunction)
        {
            if (finalFunctions == null || !finalFunctions.Any() || selectedFunction == null)
            {
                return null;
            }

            // The name comparison is case-sensitive and ordinal. A model reply of
            // "Response_To_User" matches no function and returns null.
            return finalFunctions.FirstOrDefault(x => x.Name.Equals(selectedFunction.Function));
        }

        /// <summary>
        /// Execute resets CapturedFunctionResult to Base once it has consumed it, so that status is
        /// not expected here and throws.
        /// </summary>
        public override ControlAction Next()
        {
            return ChatManager.Status switch
            {
                ChatManagerStatus.WaitFunctionResult => ControlAction.Branch<OnFunctionCall>(_selectedFunctionWithArguments),
                ChatManagerStatus.Base => ControlAction.Next,
                ChatManagerStatus.CapturedFunctionResult => throw new InvalidOperationException($"{nameof(ChatManagerStatus.CapturedFunctionResult)} state is not supported in this context."),
                _ => throw new ArgumentOutOfRangeException(nameof(ChatManager.Status), "Unexpected status value.")
            };
        }
    }
}
