/*
 * Creates a message holding a single text item, with the id, launch id, sender and time set from
 * the arguments.
 */
using System;
using Runner.Core.Models.Messages.Content;
using Runner.Core.Models.Messages.MessagesManagement;

namespace Runner.Core.Models.Messages.MessageModels
{
    public class OpenWindowMessage: MessageBase
    {
        public override DateTime DateTime { get; set; }

        /// <summary>
        /// Stamps the time with DateTime.Now; the default text is empty, which still adds one empty
        /// text item.
        /// </summary>
        public OpenWindowMessage(
            MessageSenderType senderType, string message = "", Guid messageId = new(), Guid launchId = new()) : this(
            senderType, message, DateTime.Now, messageId, launchId)
        {
        }

        public OpenWindowMessage(
            MessageSenderType senderType, string messageText, DateTime dateTime, Guid messageId = new(),
            Guid launchId = new())
        {
            Id = messageId;
            DateTime = dateTime;
            SenderType = senderType;
            AllContent.Add(new TextContent(messageText));
            LaunchId = launchId;
        }
    }
}
