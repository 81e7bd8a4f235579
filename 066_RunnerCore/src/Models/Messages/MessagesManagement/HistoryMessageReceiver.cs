/*
 * Writes messages, and content later added to them, to a contact's history through
 * IHistoryService, and can also move the contact's last-message time. It remembers the last logs
 * message and the last other message with hidden content that it wrote. Later log or
 * hidden-content additions then restamp those remembered messages with the current time. Both
 * services come from the Splat locator at construction.
 */
using System;
using System.Threading.Tasks;
using Runner.Core.Contacts;
using Runner.Core.Models.Messages.Content;
using Runner.Core.Services;
using Splat;

namespace Runner.Core.Models.Messages.MessagesManagement
{
    public sealed class HistoryMessageReceiver : IMessageReceiver
    {
        private readonly IContact _contact;
        private readonly IHistoryService _historyService;
        private readonly IContactService _contactService;

        /// <summary>
        /// Both fields are null until WriteMessageAsync sees a message of the matching kind, and
        /// the add methods below need that to have happened first.
        /// </summary>
        private IMessage _lastReceivedMessageWithHiddenContent;
        private IMessage _lastReceivedRobotLogsMessage;

        public MessageReceiverDestinationType DestinationType => MessageReceiverDestinationType.History;
        public MessageReceiverContactType ContactType { get; private set; }

        public Guid ContactGuid => _contact.Guid;

        public HistoryMessageReceiver(IContact contact, MessageReceiverContactType contactType)
        {
            _contact = contact;
            _historyService = Locator.Current.GetService<IHistoryService>();
            _contactService = Locator.Current.GetService<IContactService>();

            ContactType = contactType;
        }

        public async Task WriteMessageAsync(IMessage receivedMessage, bool updateLastMessageDateTime)
        {
            if (receivedMessage is RobotLogsMessage logsMessage)
                _lastReceivedRobotLogsMessage = logsMessage;

            // Logs messages are tracked only in the logs field, never as the hidden-content
            // target.
            if (receivedMessage is MessageWithHiddenContent && receivedMessage is not RobotLogsMessage)
            {
                _lastReceivedMessageWithHiddenContent = receivedMessage;
            }

            if (updateLastMessageDateTime)
                await UpdateLastMessageDateTime(receivedMessage);

            await _historyService.WriteMessage(_contact, receivedMessage);
        }

        public async Task AddHiddenContentToLastMessageAsync(IContent newReceivedContent, bool updateLastMessageDateTime)
        {
            // Restamps the remembered message before its time is copied to the contact, so the
            // contact's last-message time becomes now.
            _lastReceivedMessageWithHiddenContent.DateTime = DateTime.Now;

            if (updateLastMessageDateTime)
                await UpdateLastMessageDateTime(_lastReceivedMessageWithHiddenContent);

            await _historyService.WriteContent(_contact, newReceivedContent);
        }

        public async Task AddRobotLogContent(IContent logContent, bool updateLastMessageDateTime)
        {
            _lastReceivedRobotLogsMessage.DateTime = DateTime.Now;

            if (updateLastMessageDateTime)
                await UpdateLastMessageDateTime(_lastReceivedRobotLogsMessage);

            await _historyService.WriteRobotLogContent(_contact, logContent);
        }

        /// <summary>
        /// Sets the time on the contact object first, then saves it through the contact service.
        /// </summary>
        private async Task UpdateLastMessageDateTime(IMessage message)
        {
            _contact.SetNewLastMessageDateTime(message.DateTime);
            await _contactService.UpdateLastMessageDateTimeAsync(_contact);
        }
    }
}
