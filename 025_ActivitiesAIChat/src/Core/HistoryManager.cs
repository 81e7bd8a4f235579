using System;
using System.Collections.Generic;
using System.Linq;
using EVVIVIO.GPT.Engine.Core.Models.Chat;

namespace Activities.AIChat.Core;

/// <summary>
/// Holds chat history capped at the most recent assistant turns. Temporary messages are tracked by
/// reference so they can be stripped after a turn.
/// </summary>
internal class HistoryManager
{
    private List<ChatMessage> Messages { get; }

    private List<ChatMessage> TemporaryMessages { get; }

    private int MaxConversationsCount { get; } = 10;

    public HistoryManager(List<ChatMessage> history)
    {
        // Copied so that trimming never changes the caller's list. A null history starts empty.
        var loadedMessages = history?.ToList();
        if (loadedMessages == null)
        {
            loadedMessages = new List<ChatMessage>();
        }
        Messages = loadedMessages;
        TemporaryMessages = new List<ChatMessage>();

        // Trims loaded history right away, in case it already exceeds the cap.
        RemoveUnnecessaryMessages();
    }

    public void AddToHistory(ChatMessage message, bool isTemporary = false)
    {
        Messages.Add(message);
        if (isTemporary)
        {
            TemporaryMessages.Add(message);
        }
        // Trimming runs only when an assistant message is added, so user and temporary messages
        // can build up in between.
        if (message.Role == ChatMessage.AssistantRole)
        {
            RemoveUnnecessaryMessages();
        }
    }

    public void AddRagsToHistory(IEnumerable<string> texts)
    {
        // Skip processing if texts is null or empty, otherwise proceed with adding texts to history.
        if (texts == null || !texts.Any())
        {
            return;
        }

        // Convert each rag text into a user chat message
        IEnumerable<ChatMessage> ragsMessages = texts.Select(t => ChatMessage.CreateUserMessage(t));

        // Add the generated chat messages to the history as temporary messages
        foreach (var ragMessage in ragsMessages)
        {
            AddToHistory(ragMessage, true);
        }
    }

    public void RemoveMessage(ChatMessage chatMessage)
    {
        Messages.Remove(chatMessage);
        // Removes only the first occurrence in each list.
        TemporaryMessages.Remove(chatMessage);
    }

    public void RemoveTemporaryMessages()
    {
        // remove all temporary message
        foreach (var temporaryMessage in TemporaryMessages)
        {
            // List.Remove returns false for messages already trimmed away, so the loop needs no
            // presence check.
            Messages.Remove(temporaryMessage);
        }
        TemporaryMessages.Clear();
    }

    public List<ChatMessage> GetHistory()
    {
        return Messages.ToList();
    }

    /// <summary>
    /// Drops the oldest assistant messages and every non-system message before them, until fewer
    /// than MaxConversationsCount assistant messages remain. For example, with 10 assistant
    /// messages and a cap of 10, the first one and everything non-system before it are dropped,
    /// leaving 9.
    /// </summary>
    private void RemoveUnnecessaryMessages()
    {
        var assistantMessagesCount = Messages.Count(x => x.Role == ChatMessage.AssistantRole);

        // If the count of the 'assistant' messages is less than the maximum required for conversation, exit the method.
        if (assistantMessagesCount < MaxConversationsCount)
        {
            return;
        }

        var filterMessages = new List<ChatMessage>(Messages.Count);

        // Iterate through each message in the list
        var currentAssistantMessageCount = 0;
        foreach (var message in Messages)
        {
            // If the total count of 'assistant' messages, excluding some, is more than the allowed maximum
            if (assistantMessagesCount - currentAssistantMessageCount >= MaxConversationsCount)
            {
                switch (message.Role)
                {
                    // If the message is from the assistant, increment the counter without adding the message to filter list.
                    case ChatMessage.AssistantRole:
                        currentAssistantMessageCount++;
                        break;
                    // Keep the message if it is from the system, as system messages are always relevant
                    // and cannot be removed as per conversation rules.
                    case ChatMessage.SystemRole:
                        filterMessages.Add(message);
                        break;
                }
            }
            else
            {
                // If the total count of 'assistant' messages is within the allowed maximum, retain the message
                filterMessages.Add(message);
            }
        }

        Messages.Clear();
        Messages.AddRange(filterMessages);
    }
}
