/*
 * Forwards messages and content to one ChatViewModel. None of the methods awaits anything, so each
 * runs its work synchronously, and the updateLastMessageDateTime flags are ignored.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Runner.Core.Models.Messages.Content;
using Runner.Core.ViewModels;

namespace Runner.Core.Models.Messages.MessagesManagement
{
    public sealed class ChatMessageReceiver : IMessageReceiver
    {
        private readonly ChatViewModel _chat;

        public MessageReceiverDestinationType DestinationType => MessageReceiverDestinationType.Chat;
        public MessageReceiverContactType ContactType { get; private set; }

        /// <summary>
        /// Read from the chat view model each time the property is accessed.
        /// </summary>
        public Guid ContactGuid => _chat.ContactGuid;

        public ChatMessageReceiver(ChatViewModel chatViewModel, MessageReceiverContactType contactType)
        {
            _chat = chatViewModel;
            ContactType = contactType;
        }

        public async Task WriteMessageAsync(IMessage receivedMessage, bool updateLastMessageDateTime)
        {
            _chat.AddMessage(receivedMessage, true);
        }

        public async Task InsertMessages(List<IMessage> receivedMessages, bool sendToEnd)
        {
            if (sendToEnd)
                _chat.AddMessages(receivedMessages);
            else
            {
                // Reverses the caller's list in place before inserting it at index 0. For example,
                // [a, b, c] becomes [c, b, a] at the top of the chat, and the caller's list stays
                // reversed afterwards.
                receivedMessages.Reverse();
                _chat.InsertMessages(0, receivedMessages);
            }
        }

        public async Task AddHiddenContentToLastMessageAsync(IContent newReceivedContent, bool updateLastMessageDateTime)
        {
            _chat.AddHiddenContent(newReceivedContent);
        }

        public async Task AddRobotLogContent(IContent logContent, bool updateLastMessageDateTime)
        {
            _chat.AddLogContent(logContent);
        }
    }
}
