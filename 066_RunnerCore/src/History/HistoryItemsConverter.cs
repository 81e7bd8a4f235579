/*
 * Converts between chat messages and flat HistoryItem records, and between those records and
 * single text lines. Writing goes from a message through ConvertContentToHistoryItems for each
 * content, recursing into the hidden content of expandable containers, and then through
 * ConvertHistoryItemToString. Reading goes from ConvertStringToHistoryItem to
 * ConvertHistoryItemsToMessages, which regroups adjacent items by MessageId and lets
 * RecognizeAndBuildMessageByContent pick the message class from the content shapes. Both text
 * directions share ItemDateTimeFormat, so a timestamp written by one parses in the other. A
 * second, simpler pair of methods writes and reads robot log lines made of a timestamp and free
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Runner.Core.Models;
using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.Content;
using Runner.Core.Models.Messages.MessageModels;
using Runner.Core.Models.Messages.MessagesManagement;

namespace Runner.Core.History
{
    /// <summary>
    /// Every member is static, and the only shared values are the three constants, so calls may
    /// come in any order.
    /// </summary>
    public sealed class HistoryItemsConverter
    {
        /// <summary>
        /// Has one space between date and time, so a written timestamp takes up two space-separated
        /// tokens; both parsers rejoin tokens 0 and 1 before parsing it. Milliseconds follow a
        /// colon.
        /// </summary>
        private const string ItemDateTimeFormat = "yyyy.MM.dd HH:mm:ss:fff";
        /// <summary>
        /// Guid's standard hyphenated form, which is also what string interpolation writes in
        /// ConvertHistoryItemToString, so written ids parse back with TryParseExact.
        /// </summary>
        private static readonly string FormatGuid = "D";
        /// <summary>
        /// File name given to images restored from inline base64 data, because such items carry
        /// bytes but no path.
        /// </summary>
        private static readonly string DefaultFileNameImage = "default.svg";

        /// <summary>
        /// Rebuilds messages from items in stored order. Content builds up while adjacent items
        /// share a MessageId and becomes one message when the next item has a different id or the
        /// list ends. Example: ids A, A, B give one message built from two contents, then one built
        /// from one. Items with the same id that are not adjacent produce separate messages.
        /// </summary>
        public static List<IMessage> ConvertHistoryItemsToMessages(List<HistoryItem> items)
        {
            List<IMessage> messages = new List<IMessage>();
            // Holds the current message's contents; it is cleared after each message is built so
            // the next group starts empty.
            List<IContent> allSingleMessageContent = new List<IContent>();

            for (var i = 0; i < items.Count; i++)
            {
                var item = items[i];
                HistoryItem nextItem;
                // Null on the last item, which is what closes the final group below.
                if (i < items.Count - 1)
                    nextItem = items[i + 1];
                else
                    nextItem = null;

                switch (item.ItemType)
                {
                    case HistoryItemType.Text:
                        allSingleMessageContent.Add(new TextContent(item.Data, item.HasParentItem));
                        break;
                    case HistoryItemType.ErrorText:
                        allSingleMessageContent.Add(new ErrorTextContent(item.Data, item.HasParentItem));
                        break;
                    case HistoryItemType.ImagePath:
                        allSingleMessageContent.Add(new ImageContent(item.Data));
                        break;
                    case HistoryItemType.Image:
                        // Inline image: Data is the base64 of the file bytes, as written when an
                        // image has no path. Malformed base64 throws FormatException here.
                        allSingleMessageContent.Add(new ImageContent(DefaultFileNameImage, Convert.FromBase64String(item.Data)));
                        break;
                    case HistoryItemType.FilePath:
                        allSingleMessageContent.Add(new FileContent(item.Data));
                        break;
                    case HistoryItemType.Link:
                        allSingleMessageContent.Add(new LinkContent(item.Data, false));
                        break;
                    case HistoryItemType.Unknown:
                        allSingleMessageContent.Add(new UnknownContent());
                        break;
                    case HistoryItemType.Hyperlink:
                        // Hyperlinks and stylized text are stored as JSON. JSON that deserializes
                        // to null adds no content for the item.
                        HyperlinkContent? hyperlinkContent =
                            JsonConvert.DeserializeObject<HyperlinkContent>(item.Data);
                        if (hyperlinkContent != null)
                        {
                            allSingleMessageContent.Add(hyperlinkContent);
                        }

                        break;
                    case HistoryItemType.StylizedText:
                        StylizedTextModel? model = JsonConvert.DeserializeObject<StylizedTextModel>(item.Data);
                        if (model != null)
                        {
                            // A missing TextMessage becomes an empty string; Style is assigned
                            // from the model.
                            StylizedTextContent stylizedTextContent = new StylizedTextContent(model.TextMessage ?? string.Empty)
                            {
                                Style = model.Style
                            };

                            allSingleMessageContent.Add(stylizedTextContent);
                        }

                        break;
                    // The writer emits ExpandLink directly followed by CollapseLink, so the next
                    // item's Data is taken as the collapse text. The CollapseLink item itself
                    // reaches the default case and adds nothing. An ExpandLink that is the last
                    // item cannot be paired and becomes UnknownContent.
                    case HistoryItemType.ExpandLink:
                        if (i < items.Count - 1)
                        {
                            allSingleMessageContent.Add(new ExpandableContentContainer(item.Data, nextItem.Data));
                        }
                        else
                        {
                            allSingleMessageContent.Add(new UnknownContent());
                        }

                        break;
                    // Unhandled types, CollapseLink among them, add nothing; a group made only of
                    // such items reaches the builder with an empty list.
                    default:
                        break;
                }

                // Sender type, timestamp and ids come from the group's last item, so the earlier
                // items' values for these fields are not used.
                if (nextItem == null || item.MessageId != nextItem.MessageId)
                {
                    var message = RecognizeAndBuildMessageByContent(allSingleMessageContent, item.SenderType, 
                        item.DateTime, item.MessageId, item.LaunchId);
                    // UnreadData is cleared for every message rebuilt from history.
                    message.UnreadData = false;
                    message.SenderAlias = FormatAlias(item.SenderAlias);

                    messages.Add(message);

                    allSingleMessageContent.Clear();
                }
            }

            return messages;
        }

        /// <summary>
        /// Null or empty aliases become null; otherwise underscores become spaces. A parsed alias
        /// is a single space-free token, because the line format splits its fields on spaces.
        /// </summary>
        private static string? FormatAlias(string? alias)
        {
            if (string.IsNullOrEmpty(alias)) return null;

            return alias.Replace("_", " ");
        }

        /// <summary>
        /// Chooses the message class from the count, order and types of the contents. One Text
        /// gives a SimpleMessage and one Unknown gives UnresolvedMessage. Fixed two-item pairs are
        /// checked next. Any other shape, including a single item of another type, falls through to
        /// the container and all-text checks below.
        /// </summary>
        private static IMessage RecognizeAndBuildMessageByContent(List<IContent> allContent, MessageSenderType messageSenderType, DateTime messageDateTime, Guid messageId, Guid launchId)
        {
            if (allContent.Count == 1)
            {
                switch (allContent[0].ContentType)
                {
                    case ContentType.Text:
                        if (allContent[0] is StylizedTextContent stylizedTextContent)
                        {
                            return new SimpleMessage(messageSenderType, stylizedTextContent, messageDateTime, messageId, launchId);
                        }

                        return new SimpleMessage(messageSenderType, allContent[0].Data, messageDateTime, messageId, launchId);
                    case ContentType.Unknown:
                        return new UnresolvedMessage();
                }
            }
            else if (allContent.Count == 2)
            {
                // Two error texts form one SimpleMessage built from both Data values, in order.
                if (allContent[0].ContentType == ContentType.ErrorText && allContent[1].ContentType == ContentType.ErrorText)
                {
                    return new SimpleMessage(messageSenderType, allContent[0].Data, allContent[1].Data, messageDateTime, messageId, launchId);
                }
                else if (allContent[0].ContentType == ContentType.Image && allContent[1].ContentType == ContentType.Text)
                {
                    // Image first, then text: the text's Data is passed together with the cast
                    // ImageContent.
                    return new ImageMessage(messageSenderType, (ImageContent)allContent[0], allContent[1].Data, messageId, launchId);
                }
                else if (allContent[0].ContentType == ContentType.Text && allContent[1] is ImageContent imageContent)
                {
                    // This branch passes the message and launch ids, like the image-then-text
                    // branch above.
                    return new ImageMessage(messageSenderType, imageContent, allContent[0].Data, messageId, launchId, messageDateTime);
                }
                else if (allContent[0].ContentType == ContentType.File && allContent[1].ContentType == ContentType.Text)
                {
                    // File plus text and link plus text are recognized but not rebuilt; they
                    // return UnresolvedMessage without reaching the generic checks.
                    return new UnresolvedMessage();
                }
                else if (allContent[0].ContentType == ContentType.Link && allContent[1].ContentType == ContentType.Text)
                {
                    return new UnresolvedMessage();
                }
            }

            // The first expandable container found decides the result. Contents with no parent,
            // other than containers, form the first list, and contents with HasParent set form the
            // second. Example: Text (no parent), container, Text (has parent) puts the first text
            // in hiddenContents and the last in itemsContainedInOthers.
            foreach (var content in allContent)
            {
                if (content is ExpandableContentContainer expandableContentContainer)
                {
                    List<IContent> hiddenContents = allContent
                        .Where(x => x.HasParent == false && x.ContentType != ContentType.ExpandableContentContainer)
                        .ToList();
                    List<IContent> itemsContainedInOthers = allContent
                        .Where(x => x.HasParent == true)
                        .ToList();

                    return new MessageWithHiddenContent(hiddenContents,
                                                       expandableContentContainer.ExpandLinkMessage,
                                                       expandableContentContainer.CollapseLinkMessage,
                                                       itemsContainedInOthers,
                                                       messageSenderType,
                                                       messageDateTime,
                                                       messageId, 
                                                       launchId);
                }
            }

            // Reached only when no container was found. A list made only of TextContent and
            // HyperlinkContent becomes a multi-part SimpleMessage, and so does an empty list,
            // because the loop never clears the flag. Anything else becomes UnresolvedMessage.
            bool areAllMessageItemTextType = true;
            foreach (var content in allContent)
            {
                if (content is not TextContent && content is not HyperlinkContent)
                {
                    areAllMessageItemTextType = false;
                    break;
                }
            }

            if (areAllMessageItemTextType)
            {
                return new SimpleMessage(messageSenderType, allContent, messageDateTime, messageId, launchId);
            }

            return new UnresolvedMessage();
        }

        /// <summary>
        /// Flattens messages in order. Each message's items stay adjacent, which the reader relies
        /// on when it regroups items by MessageId.
        /// </summary>
        public static List<HistoryItem> ConvertMessagesToHistoryItems(List<IMessage> messages)
        {
            List<HistoryItem> historyItems = new List<HistoryItem>();

            foreach (var message in messages)
            {
                historyItems.AddRange(ConvertMessageToHistoryItems(message));
            }

            return historyItems;
        }

        public static List<HistoryItem> ConvertMessageToHistoryItems(IMessage message)
        {
            return ConvertToHistoryItems(message, message.AllContent);
        }

        /// <summary>
        /// Maps one content to its items. Most types give one item. An expandable container gives
        /// two link items plus its hidden content. An image with neither path nor bytes, or an
        /// unhandled type, gives none. The third constructor argument is true only for the two
        /// container link items.
        /// </summary>
        public static List<HistoryItem> ConvertContentToHistoryItems(IMessage message, IContent content)
        {
            List<HistoryItem> items = new List<HistoryItem>();

            switch (content.ContentType)
            {
                case ContentType.Text:
                    // Stylized text is checked first because its ContentType is still Text. It is
                    // stored as JSON of the whole content, which the reader deserializes as
                    // StylizedTextModel.
                    if (content is StylizedTextContent stylizedTextContent)
                    {
                        items.Add(new HistoryItem(
                            message,
                            HistoryItemType.StylizedText,
                            false,
                            content.HasParent,
                            JsonConvert.SerializeObject(content), message.SenderAlias));
                    }
                    else if (content is TextContent textContent)
                    {
                        items.Add(new HistoryItem(
                            message,
                            HistoryItemType.Text,
                            false,
                            content.HasParent,
                            content.Data, message.SenderAlias));
                    }

                    break;
                case ContentType.ErrorText:
                    items.Add(new HistoryItem(
                        message,
                        HistoryItemType.ErrorText,
                        false,
                        content.HasParent,
                        content.Data, message.SenderAlias));
                    break;
                case ContentType.File:
                    items.Add(new HistoryItem(
                        message,
                        HistoryItemType.FilePath,
                        false,
                        content.HasParent,
                        content.Data, message.SenderAlias));
                    break;
                case ContentType.Image:
                    // Empty Data means there is no path, so the bytes are stored inline as base64
                    // and are read back under the default file name. If there are no bytes either,
                    // nothing is written.
                    if (string.IsNullOrEmpty(content.Data))
                    {
                        if (content is ImageContent imageContent && imageContent.FileBytes != null)
                        {
                            items.Add(new HistoryItem(
                                message,
                                HistoryItemType.Image,
                                false,
                                content.HasParent,
                                Convert.ToBase64String(imageContent.FileBytes), message.SenderAlias));
                        }
                    }
                    else
                    {
                        items.Add(new HistoryItem(
                            message,
                            HistoryItemType.ImagePath,
                            false,
                            content.HasParent,
                            content.Data, message.SenderAlias));
                    }
                    break;
                case ContentType.Unknown:
                    // Unknown content is the only case written without the sender alias.
                    items.Add(new HistoryItem(
                            message,
                            HistoryItemType.Unknown,
                            false,
                            content.HasParent,
                        content.Data));
                    break;
                case ContentType.Link:
                    items.Add(new HistoryItem(
                        message,
                        HistoryItemType.Link,
                        false,
                        content.HasParent,
                        content.Data,
                        message.SenderAlias));
                    break;
                case ContentType.Hyperlink:
                    items.Add(new HistoryItem(
                        message,
                        HistoryItemType.Hyperlink,
                        false,
                        content.HasParent,
                        JsonConvert.SerializeObject(content),
                        message.SenderAlias));
                    break;
                case ContentType.ExpandableContentContainer:
                    var expandableContentContainer = content as ExpandableContentContainer;
                    // The ExpandLink item must come directly before CollapseLink, because the
                    // reader pairs an ExpandLink with the item that follows it. The hidden content
                    // items follow after both.
                    items.Add(new HistoryItem(
                        message,
                        HistoryItemType.ExpandLink,
                        true,
                        content.HasParent,
                        expandableContentContainer!.ExpandLinkMessage, 
                        message.SenderAlias));
                    items.Add(new HistoryItem(
                       message,
                       HistoryItemType.CollapseLink,
                       true,
                       content.HasParent,
                       expandableContentContainer!.CollapseLinkMessage,
                       message.SenderAlias));
                    // The recursion handles containers nested inside hidden content the same way.
                    items.AddRange(ConvertToHistoryItems(message, expandableContentContainer.HiddenContent));

                    break;
                default:
                    break;
            }

            return items;
        }

        private static List<HistoryItem> ConvertToHistoryItems(IMessage message, List<IContent> contentList)
        {
            List<HistoryItem> items = new List<HistoryItem>();

            foreach (var content in contentList)
            {
                items.AddRange(ConvertContentToHistoryItems(message, content));
            }
            return items;
        }

        /// <summary>
        /// Writes the fields space-separated in the order the parser reads them: date, time,
        /// message id, launch id, alias or else sender type, item type, the two flags, then Data.
        /// Data comes last because it may hold spaces, and the parser's part limit keeps it whole.
        /// The separator and a newline are appended after it.
        /// </summary>
        public static string ConvertHistoryItemToString(HistoryItem item, string separator)
        {
            var text = $"{item.DateTime.ToString(ItemDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture)} " +
                       $"{item.MessageId} {item.LaunchId} {item.SenderAlias ?? item.SenderType.ToString()} " +
                       $"{item.ItemType} {item.HasParentItem} {item.IsParentItem} " +
                       $"{item.Data}" +
                       $"{separator}" + $"{Environment.NewLine}";
            return text;
        }

        public static HistoryItem? ConvertStringToHistoryItem(string fileString)
        {
            var result = new HistoryItem();

            // Nine parts match the written fields, and the ninth takes the rest of the line,
            // spaces included. Each field is set only if it is present and parses, so a short or
            // damaged line yields an item whose other fields keep their defaults.
            var messegeItemPartsCount = 9;

            var messageParts = fileString.Split(" ", messegeItemPartsCount);
            
            if (messageParts.Length > 1)
            {
                var datetime = messageParts[0] + " " + messageParts[1];
                if (DateTime.TryParseExact(datetime, ItemDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime messageDate))
                {
                    result.DateTime = messageDate;
                }
            }
            if (messageParts.Length > 2)
            {
                if (Guid.TryParseExact(messageParts[2], FormatGuid, out Guid messageId))
                {
                    result.MessageId = messageId;
                }
            }
            if (messageParts.Length > 3)
            {
                if (Guid.TryParseExact(messageParts[3], FormatGuid, out Guid launchId))
                {
                    result.LaunchId = launchId;
                }
            }
            if (messageParts.Length > 4)
            {
                // A token that is not a sender type name is taken as a custom contact's alias,
                // which is the form written when an item has a SenderAlias.
                if (Enum.TryParse(messageParts[4], out MessageSenderType messageSenderType))
                {
                    result.SenderType = messageSenderType;
                }
                else
                {
                    result.SenderType = MessageSenderType.CustomContact;
                    result.SenderAlias = messageParts[4];
                }
            }
            if (messageParts.Length > 5)
            {
                if (Enum.TryParse(messageParts[5], out HistoryItemType historyItemType))
                {
                    result.ItemType = historyItemType;
                }
            }
            if (messageParts.Length > 6)
            {
                if (bool.TryParse(messageParts[6], out bool hasParentItem))
                {
                    result.HasParentItem = hasParentItem;
                }
            }
            if (messageParts.Length > 7)
            {
                if (bool.TryParse(messageParts[7], out bool isParentItem))
                {
                    result.IsParentItem = isParentItem;
                }
            }
            if (messageParts.Length > 8)
            {
                result.Data = messageParts[8];
            }

            return result;
        }

        /// <summary>
        /// Only the content's Data and the given time are kept.
        /// </summary>
        public static RobotLogHistoryItem ConvertContentToLogItem(IContent content, DateTime messageDateTime)
        {
            return new RobotLogHistoryItem(content.Data, messageDateTime);
        }

        /// <summary>
        /// Uses the same timestamp layout as history lines, so the reader below finds the text as
        /// the third part.
        /// </summary>
        public static string ConvertRobotLogHistoryItemToString(RobotLogHistoryItem item, string separator)
        {
            var text = $"{item.DateTime.ToString(ItemDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture)} " +
                       $"{item.Text} " +
                       $"{separator}" + $"{Environment.NewLine}";
            return text;
        }

        public static RobotLogHistoryItem? ConvertStringToRobotLogHistoryItem(string logLine)
        {
            RobotLogHistoryItem result = new RobotLogHistoryItem(string.Empty, DateTime.MinValue);

            // Three parts: date, time, and the rest of the line as text, spaces included. An
            // unparsable timestamp leaves DateTime.MinValue, and a line with fewer than three
            // parts keeps empty text.
            var messegeItemPartsCount = 3;

            var messageParts = logLine.Split(" ", messegeItemPartsCount);

            if (messageParts.Length > 1)
            {
                var datetime = messageParts[0] + " " + messageParts[1];
                if (DateTime.TryParseExact(datetime, ItemDateTimeFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime messageDate))
                {
                    result.DateTime = messageDate;
                }
            }
            if (messageParts.Length > 2)
            {
                result.Text = messageParts[2];
            }

            return result;
        }
    }

    /// <summary>
    /// A timestamped line of robot log text, converted to and from text by the methods above.
    /// </summary>
    public class RobotLogHistoryItem
    {
        public DateTime DateTime { get; set; }

        public string Text { get; set; }

        public RobotLogHistoryItem(string text, DateTime dateTime)
        {
            Text = text;
            DateTime = dateTime;
        }
    }
}
