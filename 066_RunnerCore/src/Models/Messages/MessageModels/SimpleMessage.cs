/*
 * Builds a chat message from plain text, styled text, error texts or ready-made content items, and
 * fills the base message fields. Several constructors chain into one of two full forms, one for
 * plain text and one for styled text, and each of those adds exactly one content item. The other
 * forms add several items in the order given. Where a constructor takes no date, the time is
 * DateTime.Now.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Runner.Core.Models.Messages.Content;
using Runner.Core.Models.Messages.MessagesManagement;

namespace Runner.Core.Models.Messages.MessageModels
{
    public class SimpleMessage : MessageBase
    {
        public override DateTime DateTime { get; set; }
        public override List<IContent> AllContent => base.AllContent;

        /// <summary>
        /// Stored as passed; constructors without a timeout argument leave it at 0.
        /// </summary>
        public int Timeout { get; set; }

        /// <summary>
        /// Only the two linked-list constructors set this; all others leave it false.
        /// </summary>
        public bool IsSelectFile { get; set; } = false;

        /// <summary>
        ///     Количество сигнализируемых сообщений
        /// </summary>
        public DeclensionNumberData SourceMessage { get; set; }
        
        #region constructors

        /// <summary>
        /// Chains to the full text constructor, passing the current time.
        /// </summary>
        public SimpleMessage(
            MessageSenderType senderType, string message, int timeout, DeclensionNumberData sourceMessage,
            Guid messageId = new(),
            Guid launchId = new(), string senderAlias = null) :
            this(senderType, message, DateTime.Now, messageId, launchId, timeout, sourceMessage, senderAlias)
        {
        }

        /// <summary>
        /// Chains the same way for styled text; this form takes no sender alias, so SenderAlias
        /// stays unset.
        /// </summary>
        public SimpleMessage(
            MessageSenderType senderType, StylizedTextContent message, int timeout, DeclensionNumberData sourceMessage,
            Guid messageId = new(),
            Guid launchId = new()) : this(senderType, message, DateTime.Now, messageId, launchId, timeout,
            sourceMessage)
        {
        }

        public SimpleMessage(
            MessageSenderType senderType, string messageText, DateTime dateTime, Guid messageId = new(),
            Guid launchId = new(), int timeout = 0,
            DeclensionNumberData sourceMessage = null, string senderAlias = null)
        {
            // Id stays Guid.Empty when no messageId is passed, since new() for a Guid is the empty
            // value.
            Id = messageId;
            DateTime = dateTime;
            SenderType = senderType;
            AllContent.Add(new TextContent(messageText));
            LaunchId = launchId;
            Timeout = timeout;
            SourceMessage = sourceMessage;
            SenderAlias = senderAlias;
        }

        /// <summary>
        /// Unlike the plain-text form, this constructor does not assign SenderAlias.
        /// </summary>
        public SimpleMessage(
            MessageSenderType senderType, StylizedTextContent textContent, DateTime dateTime, Guid messageId = new(),
            Guid launchId = new(), int timeout = 0,
            DeclensionNumberData sourceMessage = null)
        {
            Id = messageId;
            DateTime = dateTime;
            SenderType = senderType;
            AllContent.Add(textContent);
            LaunchId = launchId;
            Timeout = timeout;
            SourceMessage = sourceMessage;
        }

        /// <summary>
        /// One text item; stamped with DateTime.Now unless a time is given.
        /// </summary>
        public SimpleMessage(
            MessageSenderType senderType, string message, Guid id = new(), Guid robotLaunchGuid = new(),
            DateTime? dateTime = null, string senderAlias = null)
            : this(senderType, message, dateTime ?? DateTime.Now, id, robotLaunchGuid, senderAlias: senderAlias)
        {
        }

        /// <summary>
        /// Stores two error items, runner text first and error text second; timeout and source
        /// message keep their defaults.
        /// </summary>
        public SimpleMessage(
            MessageSenderType senderType, string runnerMessage, string errorMessage, DateTime dateTime,
            Guid messageId = new(),
            Guid launchId = new())
        {
            DateTime = dateTime;
            SenderType = senderType;
            AllContent.Add(new ErrorTextContent(runnerMessage));
            AllContent.Add(new ErrorTextContent(errorMessage));
            LaunchId = launchId;
            Id = messageId;
        }

        /// <summary>
        /// Walks the nodes from First onward, so each string becomes one text item in list order. A
        /// null or empty list leaves the message with no content.
        /// </summary>
        public SimpleMessage(
            MessageSenderType senderType, LinkedList<string> messages, Guid messageId = new(), Guid launchId = new(), bool isSelectFile = false)
        {
            DateTime = DateTime.Now;
            SenderType = senderType;
            LaunchId = launchId;
            Id = messageId;
            IsSelectFile = isSelectFile;
            if (messages is not null && messages.Any())
            {
                for (var message = messages.First; message is not null; message = message.Next)
                {
                    AllContent.Add(new TextContent(message.Value));
                }
            }
        }

        /// <summary>
        /// Adds the given content objects themselves, in list order.
        /// </summary>
        public SimpleMessage(
            MessageSenderType senderType, LinkedList<IContent> messages, Guid messageId = new(), Guid launchId = new(), bool isSelectFile = false)
        {
            DateTime = DateTime.Now;
            SenderType = senderType;
            LaunchId = launchId;
            Id = messageId;
            IsSelectFile = isSelectFile;
            if (messages is not null && messages.Any())
            {
                for (var message = messages.First; message is not null; message = message.Next)
                {
                    AllContent.Add(message.Value);
                }
            }
        }

        /// <summary>
        /// List.AddRange throws on a null argument, so textContentList must not be null; an empty
        /// list gives a message with no content.
        /// </summary>
        public SimpleMessage(
            MessageSenderType senderType, List<IContent> textContentList, DateTime dateTime, Guid messageId = new(),
            Guid launchId = new())
        {
            DateTime = dateTime;
            SenderType = senderType;
            AllContent.AddRange(textContentList);
            LaunchId = launchId;
            Id = messageId;
        }

        #endregion
    }
}
