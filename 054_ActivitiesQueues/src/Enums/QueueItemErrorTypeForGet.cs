/*
 * Error types offered when fetching queue items, each with a localized display name. No comes
 * first, so it has value 0 and is the enum's default.
 */
namespace Activities.Queues.Enums
{
    using System.ComponentModel.DataAnnotations;

    using LocalizedEnums = VALVINOR.Properties.LocalizedEnums;

    public enum QueueItemErrorTypeForGet
    {
        [Display(Name = "QueueItemErrorTypeForGet_No", ResourceType = typeof(LocalizedEnums))]
        No,

        [Display(Name = "QueueItemErrorType_Technical", ResourceType = typeof(LocalizedEnums))]
        Technical,

        [Display(Name = "QueueItemErrorType_Business", ResourceType = typeof(LocalizedEnums))]
        Business,
    }
}
