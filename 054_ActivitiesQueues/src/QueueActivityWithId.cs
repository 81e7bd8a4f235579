using Activities.Queues.Properties;
using VALVINOR.Core.Attributes;

namespace Activities.Queues
{
    /// <summary>
    /// Represents an activity that uses <see cref="BR.Master.Queues.QueueItemData"/>
    /// </summary>
    public abstract class QueueActivityWithId: QueueActivity
    {
        /// <summary>
        /// The ID of a <see cref="BR.Master.Queues.QueueItemData"/>.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.QueueItem_ID_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.QueueItem_ID_Description), typeof(Resources))]
        [IsRequired(true)]
        public string ID { get; set; }
    }
}
