using Runner.Core.Models.Messages.Content;
using Runner.Core.Models.Messages.MessagesManagement;

namespace Runner.Core.Models.Messages
{
    /// <summary>
    /// Common part of every chat message: ids, sender, time, content list and unread state.
    /// </summary>
    public abstract class MessageBase : IMessage
    {
        private readonly List<IContent> _allContent = new();

        public Guid Id { get; set; }
        public Guid LaunchId { get; set; }
        public virtual DateTime DateTime { get; set; }
        public MessageSenderType SenderType { get; set; }
        public virtual List<IContent> AllContent { get => _allContent; set { _allContent.Clear(); if (value != null) _allContent.AddRange(value); } }
        public TextContent FirstTextContent => AllContent.OfType<TextContent>().FirstOrDefault();
        public UnreadData UnreadData { get; set; } = new UnreadData();
        public string SenderAlias { get; set; }
    }

    /// <summary>
    /// Unread state of a message per contact; a message starts in DefaultUnreadState for every contact.
    /// </summary>
    public class UnreadData
    {
        private readonly Dictionary<Guid, bool> _unread = new();

        public bool DefaultUnreadState { get; set; } = true;

        public bool GetUnread(Guid contactGuid) => _unread.TryGetValue(contactGuid, out var unread) ? unread : DefaultUnreadState;

        public void SetUnread(Guid contactGuid, bool unread) => _unread[contactGuid] = unread;

        public static implicit operator UnreadData(bool defaultUnreadState) => new() { DefaultUnreadState = defaultUnreadState };
    }

    /// <summary>
    /// A history entry that could not be turned into a known message kind.
    /// </summary>
    public class UnresolvedMessage : MessageBase
    {
        public UnresolvedMessage()
        {
            DateTime = DateTime.Now;
            AllContent.Add(new UnknownContent());
        }
    }

    /// <summary>
    /// A message showing visible content plus a collapsible part (logs, stack traces).
    /// </summary>
    public class MessageWithHiddenContent : MessageBase
    {
        public MessageWithHiddenContent(List<IContent> visibleContent, string expandLinkMessage, string collapseLinkMessage,
            List<IContent> hiddenContent, MessageSenderType senderType, DateTime dateTime, Guid messageId = new(), Guid launchId = new())
        {
            Id = messageId;
            LaunchId = launchId;
            SenderType = senderType;
            DateTime = dateTime;
            AllContent.AddRange(visibleContent);
            AllContent.Add(new ExpandableContentContainer(expandLinkMessage, collapseLinkMessage, hiddenContent));
        }

        public ExpandableContentContainer Container => AllContent.OfType<ExpandableContentContainer>().First();
    }

    /// <summary>
    /// The message a robot run writes its log lines into (as hidden content).
    /// </summary>
    public class RobotLogsMessage : MessageWithHiddenContent
    {
        public RobotLogsMessage(string visibleText, string expandLinkMessage, string collapseLinkMessage, DateTime dateTime,
            Guid messageId = new(), Guid launchId = new())
            : base(new List<IContent> { new TextContent(visibleText) }, expandLinkMessage, collapseLinkMessage,
                new List<IContent>(), MessageSenderType.Robot, dateTime, messageId, launchId)
        {
        }
    }

    /// <summary>
    /// A robot failure: the Runner's text, then the exception message with its stack trace hidden.
    /// </summary>
    public class RobotExceptionMessage : MessageWithHiddenContent
    {
        public RobotExceptionMessage(string runnerMessage, string exMessage, string stackTrace, DateTime dateTime,
            Guid messageId = new(), Guid launchId = new())
            : base(new List<IContent> { new ErrorTextContent(runnerMessage), new ErrorTextContent(exMessage) },
                Localization.Resources.ChatMessageBuilder_Expand, Localization.Resources.ChatMessageBuilder_Collapse,
                new List<IContent> { new ErrorTextContent(stackTrace ?? string.Empty, true) }, MessageSenderType.Robot, dateTime, messageId, launchId)
        {
        }
    }
}

namespace Runner.Core.Models.Messages.Content
{
    public class TextContent : IContent
    {
        public TextContent(string textMessage, bool hasParent = false)
        {
            TextMessage = textMessage ?? string.Empty;
            HasParent = hasParent;
        }

        public virtual ContentType ContentType => ContentType.Text;
        public string TextMessage { get; }
        public string Data => TextMessage;
        public bool HasParent { get; }
    }

    /// <summary>
    /// Text with a display style; stored in history as JSON of StylizedTextModel.
    /// </summary>
    public class StylizedTextContent : TextContent
    {
        public StylizedTextContent(string textMessage, bool hasParent = false) : base(textMessage, hasParent)
        {
        }

        public StylizedTextType Style { get; set; }
    }

    public class StylizedTextModel
    {
        public string TextMessage { get; set; }
        public StylizedTextType Style { get; set; }
    }

    public class LinkContent : IContent
    {
        public LinkContent(string link, bool hasParent = false)
        {
            Link = link;
            HasParent = hasParent;
        }

        public ContentType ContentType => ContentType.Link;
        public string Link { get; }
        public string Data => Link;
        public bool HasParent { get; }
    }

    public class UnknownContent : IContent
    {
        public ContentType ContentType => ContentType.Unknown;
        public bool HasParent => false;
        public string Data => string.Empty;
    }
}
