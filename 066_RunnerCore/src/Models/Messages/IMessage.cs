/*
 * Contract for a chat message: IDs for the message and its launch, a timestamp, the sender kind
 * and alias, a content list, and unread data.
 */
using System;
using System.Collections.Generic;
using Runner.Core.Contacts;
using Runner.Core.Models.Messages.Content;
using Runner.Core.Models.Messages.MessagesManagement;

namespace Runner.Core.Models.Messages
{
    public interface IMessage
    {
        Guid Id { get; set; }
        Guid LaunchId { get; set; }
        DateTime DateTime { get; set; }
        MessageSenderType SenderType { get; set; }
        List<IContent> AllContent { get; set; }
        /// <summary>
        /// Read-only, unlike the other members; it exposes the first text part of AllContent on its
        /// own.
        /// </summary>
        TextContent FirstTextContent { get; }
        UnreadData UnreadData { get; set; }
        string SenderAlias { get; set; }
    }
}
