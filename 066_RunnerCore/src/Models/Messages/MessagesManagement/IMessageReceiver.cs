/*
 * Contract for a message destination, identified by a contact GUID, a contact role and a chat or
 * history destination.
 */
using System;
using System.Threading.Tasks;
using Runner.Core.Models.Messages.Content;

namespace Runner.Core.Models.Messages.MessagesManagement
{
    public interface IMessageReceiver
    {
        public Guid ContactGuid { get; }
        public MessageReceiverContactType ContactType { get; }
        public MessageReceiverDestinationType DestinationType { get; }

        /// <summary>
        /// Each write method takes a flag telling whether the contact's last message time should be
        /// updated. Hidden content and robot logs have their own entry points, separate from whole
        /// messages.
        /// </summary>
        Task WriteMessageAsync(IMessage receivedMessage, bool updateLastMessageDateTime);
        Task AddHiddenContentToLastMessageAsync(IContent newReceivedContent, bool updateLastMessageDateTime);
        Task AddRobotLogContent(IContent logContent, bool updateLastMessageDateTime);
    }
}
