/*
 * Priority choices for fetching items. They use the same names and display keys as
 * QueueItemPriority, with No added last, so the shared members keep values 0 to 2 and No is 3.
 */
namespace Activities.Queues.Enums
{
    using System.ComponentModel.DataAnnotations;

    using LocalizedEnums = VALVINOR.Properties.LocalizedEnums;

    public enum QueueItemPriorityForGet
    {
        [Display(Name = "QueueItemPriority_Low", ResourceType = typeof(LocalizedEnums))]
        Low,

        [Display(Name = "QueueItemPriority_Middle", ResourceType = typeof(LocalizedEnums))]
        Middle,

        [Display(Name = "QueueItemPriority_High", ResourceType = typeof(LocalizedEnums))]
        High,

        [Display(Name = "QueueItemPriorityForGet_No", ResourceType = typeof(LocalizedEnums))]
        No,
    }
}
