/*
 * Defines how messages fan out to receivers. Each receiver is tagged with a destination (Chat or
 * History) and a contact role. The sender keeps a receiver list that can be set, extended, trimmed
 * or replaced for one role. Sends can then target all receivers, chosen roles, one contact GUID,
 * or a single destination type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Runner.Core.Contacts;
using Runner.Core.Models.Messages.Content;

namespace Runner.Core.Models.Messages.MessagesManagement;

public enum MessageReceiverDestinationType
{
    Chat, History
}

public enum MessageReceiverContactType
{
    Current, Task, RobotStartSource, RobotStopSource, Connection, ConnectionSource, DisconnectionSource, CustomExecuting, JustAdded, TaskImpact
}

public interface IMessagesSender
{
    public List<IMessageReceiver> AllReceivers { get; }

    Task SendNewHiddenContent(IContent newContent, bool updateLastMessageDateTime);
    Task SendNewLogsContent(IContent logContent, bool updateLastMessageDateTime);

    Task AddNewRecievers(List<IMessageReceiver> newReceivers);
    Task RemoveReceivers(List<IMessageReceiver> receiversToRemove);

    public void SetReceivers(List<IMessageReceiver> newReceivers);
    /// <summary>
    /// Takes a contact type together with the list, so the new receivers are tied to that role.
    /// </summary>
    void SetNewReceiversForContactType(List<IMessageReceiver> newReceivers, MessageReceiverContactType contactType);

    Task SendMessageForAllReceiversAsync(IMessage message, bool updateLastMessageDateTime);

    /// <summary>
    /// This overload selects receivers by a list of roles; the next one selects them by a single
    /// contact GUID.
    /// </summary>
    Task SendMessageForChatAndHistory(IMessage message, List<MessageReceiverContactType> contactTypes,
        bool updateLastMessageDateTime);

    Task SendMessageForChatAndHistory(IMessage message, Guid contactGuid, bool updateLastMessageDateTime);
    Task SendMessageForOneReceiverTypeOnly(IMessage message, List<MessageReceiverContactType> contactTypes,
        MessageReceiverDestinationType destinationType, bool updateLastMessageDateTime);
    /// <summary>
    /// Takes a collection of messages and a sendToEnd placement flag instead of the
    /// updateLastMessageDateTime flag the other sends use.
    /// </summary>
    Task SendMessageCollectionToChat(List<IMessage> messages, List<MessageReceiverContactType> contactTypes, bool sendToEnd);
}
