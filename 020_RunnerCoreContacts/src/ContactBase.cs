/*
 * Holds a contact's persisted identity and appearance alongside runtime-only chat state, and
 * raises an event when the last message time changes. Paths must be assigned before BuildPaths,
 * which chooses name-based or Guid-based paths from the runtime type of Paths.
 */
using Newtonsoft.Json;
using Runner.Core.Contacts.Paths;
using Runner.Core.Contacts.Visual;

namespace Runner.Core.Contacts
{
    /// <summary>
    /// Defines a base representation for a contact.
    /// </summary>
    public class ContactBase : IContact
    {
        [JsonIgnore]
        public EventHandler<DateTime>? LastMessageDateTimeChanged { get; set; }

        [JsonIgnore]
        public IContactPaths Paths { get; set; }

        [JsonIgnore]
        public HistoryLoadingInfo HistoryLoadingInfo { get; protected set; }

        /// <summary>
        /// Only Guid, DisplayStyle, LastMessageDateTime and Description are marked for JSON; paths,
        /// unread state, history progress and the license stay runtime-only.
        /// </summary>
        [JsonProperty]
        public Guid Guid { get; set; }

        [JsonProperty]
        public DisplayStyle DisplayStyle { get; set; }

        [JsonProperty]
        public DateTime LastMessageDateTime { get; set; }

        [JsonProperty]
        public string Description { get; set; } = string.Empty;

        [JsonIgnore]
        public bool HasUnreadMessages { get; set; }

        [JsonIgnore]
        public int UnreadMessagesCount { get; set; }

        [JsonIgnore]
        public string? MasterLicense { get; set; }

        public void BuildPaths()
        {
            // Name-based paths read DisplayStyle.DisplayName, so DisplayStyle must be set; when
            // Paths is null or implements neither interface, nothing is built.
            if (Paths is IContactNamePaths namePaths)
            {
                namePaths.BuildPaths(DisplayStyle.DisplayName);
            }
            else if (Paths is IContactGuidPaths guidPaths)
            {
                guidPaths.BuildPaths(Guid);
            }
        }

        /// <summary>
        /// Sets new last message date and time.
        /// </summary>
        /// <param name="newDateTime">New date time.</param>
        public void SetNewLastMessageDateTime(DateTime newDateTime)
        {

            LastMessageDateTime = newDateTime;
            // Assigning LastMessageDateTime directly skips this event.
            LastMessageDateTimeChanged?.Invoke(this, LastMessageDateTime);
        }
    }
}
