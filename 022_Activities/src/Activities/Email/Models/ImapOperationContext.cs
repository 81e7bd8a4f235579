/*
 * Pairs an activity with a text label of its current stage.
 */
namespace Activities.Email.Models
{
    internal sealed class ImapOperationContext
    {
        internal VALVINOR.Core.Activity Activity { get; set; }

        internal string CurrentStage { get; set; }
    }
}
