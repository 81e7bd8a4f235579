/*
 * Removes one attachment, chosen by AttachmentId, from the queue item whose ID is inherited from
 * QueueActivityWithId, using only the global master connection and waiting for the request to
 * finish.
 */
using Activities.Queues.Properties;
using VALVINOR.Core.Attributes;
using VALVINOR.Master;
using VALVINOR.Master.Exceptions;

namespace Activities.Queues
{
    /// <summary>
    /// Activity to remove an attachment
    /// </summary>
    [LocalizableScreenName(nameof(Resources.RemoveAnAttachment_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.RemoveAnAttachment_Description), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.RemoveAnAttachment_Representation), typeof(Resources))]
    [PathIndex(20, 30, 120)]
    public sealed class RemoveAnAttachment : QueueActivityWithId
    {
        /// <summary>
        /// The ID of the attachment to remove
        /// </summary>
        [LocalizableScreenName(nameof(Resources.QueueAttachmentActivity_AttachmentId_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.QueueAttachmentActivity_AttachmentId_Description), typeof(Resources))]
        [IsRequired(true)]
        public string AttachmentId { get; set; }

        /// <summary>
        /// optionID is not read; every call runs the same deletion.
        /// </summary>
        public override void Execute(int? optionID)
        {
            // Only the global connection is checked, since this class takes no connection through
            // a constructor.
            if (MasterConnection.GlobalConnection is null)
            {
                throw new NotConnectedToMasterException();
            }

            // Wait blocks until the deletion completes, so the activity does not finish before the
            // request does.
            MasterConnection.GlobalConnection.DeleteAttachmentFileFromQueueItem(ID, AttachmentId, CancellationToken).Wait();
        }
    }
}
