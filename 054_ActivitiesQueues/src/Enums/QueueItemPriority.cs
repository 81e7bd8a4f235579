/*
 * Priority levels for a queue item, ordered Low, Middle and High with values 0 to 2, each shown
 * through a localized display name.
 */
namespace Activities.Queues.Enums
{
    using System.ComponentModel.DataAnnotations;

    using LocalizedEnums = VALVINOR.Properties.LocalizedEnums;

    public enum QueueItemPriority
    {
        [Display(Name = "QueueItemPriority_Low", ResourceType = typeof(LocalizedEnums))]
        Low,

        [Display(Name = "QueueItemPriority_Middle", ResourceType = typeof(LocalizedEnums))]
        Middle,

        [Display(Name = "QueueItemPriority_High", ResourceType = typeof(LocalizedEnums))]
        High,
    }
}
