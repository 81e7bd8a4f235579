using Runner.Core.Contacts.Paths;
using Runner.Core.Contacts.Visual;

namespace Runner.Core.Contacts
{
    /// <summary>
    /// A contact of the Runner's contact list: its identity, folders, look and unread state.
    /// </summary>
    public interface IContact
    {
        EventHandler<DateTime>? LastMessageDateTimeChanged { get; set; }

        IContactPaths Paths { get; set; }

        HistoryLoadingInfo HistoryLoadingInfo { get; }

        Guid Guid { get; set; }

        DisplayStyle DisplayStyle { get; set; }

        DateTime LastMessageDateTime { get; set; }

        string Description { get; set; }

        bool HasUnreadMessages { get; set; }

        int UnreadMessagesCount { get; set; }

        string? MasterLicense { get; set; }

        void BuildPaths();

        void SetNewLastMessageDateTime(DateTime newDateTime);
    }
}
