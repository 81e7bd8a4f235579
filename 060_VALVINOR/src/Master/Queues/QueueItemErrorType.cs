using System.ComponentModel.DataAnnotations;
using LocalizedEnums = VALVINOR.Properties.LocalizedEnums;

// Declared here, in the namespace the queue activities (054) use, so the engine's queue contracts
// need no reference to that part.
namespace Activities.Queues.Enums
{
    /// <summary>
    /// Kind of error a queue element failed with; sent to the server as its integer value.
    /// </summary>
    public enum QueueItemErrorType
    {
        [Display(Name = "QueueItemErrorType_Technical", ResourceType = typeof(LocalizedEnums))]
        Technical,

        [Display(Name = "QueueItemErrorType_Business", ResourceType = typeof(LocalizedEnums))]
        Business,
    }
}
