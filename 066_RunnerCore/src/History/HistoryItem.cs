using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.MessagesManagement;

namespace Runner.Core.History
{
    /// <summary>
    /// One line of a contact's history file: one content item of one message.
    /// </summary>
    public class HistoryItem
    {
        public HistoryItem()
        {
        }

        public HistoryItem(IMessage message, HistoryItemType itemType, bool isParentItem, bool hasParentItem, string data,
            string senderAlias = null)
        {
            DateTime = message.DateTime;
            MessageId = message.Id;
            LaunchId = message.LaunchId;
            SenderType = message.SenderType;
            SenderAlias = senderAlias?.Replace(" ", "_");
            ItemType = itemType;
            IsParentItem = isParentItem;
            HasParentItem = hasParentItem;
            Data = data;
        }

        public DateTime DateTime { get; set; }
        public Guid MessageId { get; set; }
        public Guid LaunchId { get; set; }
        public MessageSenderType SenderType { get; set; }
        public string SenderAlias { get; set; }
        public HistoryItemType ItemType { get; set; }
        public bool HasParentItem { get; set; }
        public bool IsParentItem { get; set; }
        public string Data { get; set; }
    }
}
