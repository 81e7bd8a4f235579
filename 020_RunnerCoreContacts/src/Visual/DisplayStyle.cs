using Newtonsoft.Json;

namespace Runner.Core.Contacts.Visual
{
    /// <summary>
    /// Defines a visual representation for a contact.
    /// </summary>
    public class DisplayStyle
    {
        /// <summary>
        /// Gets or sets a letters for a placeholder.
        /// </summary>
        [JsonProperty]
        public string? IconLetters { get; set; }

        /// <summary>
        /// Gets or sets a color of a placeholder background.
        /// </summary>
        [JsonProperty]
        public string? IconBackground { get; set; }

        /// <summary>
        /// Gets or sets a path to placeholder (icon) image.
        /// </summary>
        [JsonProperty]
        public string? IconPath { get; set; }

        /// <summary>
        /// Gets or sets a name displayed to a contact.
        /// </summary>
        [JsonProperty]
        public string? DisplayName { get; set; }
    }
}
