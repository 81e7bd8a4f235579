/*
 * Uploads a local file as an attachment to a queue item and returns the identifier the server
 * gives back. Execute first checks that a global master connection exists. It then passes the
 * inherited ID, FilePath and the activity's CancellationToken to the upload call. It blocks on the
 * result, so the activity ends only after the upload has finished and AttachmentId is set.
 */
using System.Threading;

using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Master;
using VALVINOR.Master.Exceptions;

using JetBrains.Annotations;

namespace Activities.Queues
{
    [LocalizableScreenName("AddAnAttachment_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("AddAnAttachment_Description", typeof(Properties.Resources))]
    [LocalizableRepresentation("AddAnAttachment_Representation", typeof(Properties.Resources))]
    [PathIndex(Parents = new[] { 20, 30, 80 })]
    public sealed class AddAnAttachment : QueueActivityWithId
    {
        /// <summary>
        /// Path for attachment file.
        /// </summary>
        [LocalizableScreenName("QueueAttachmentActivity_FilePath_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("QueueAttachmentActivity_FilePath_Description", typeof(Properties.Resources))]
        [IsFilePathChooser(true)]
        [IsRequired(true)]
        public string FilePath { get; set; }

        /// <summary>
        /// Id of attachment.
        /// </summary>
        [LocalizableScreenName("QueueAttachmentActivity_AttachmentId_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("QueueAttachmentActivity_AttachmentId_Description", typeof(Properties.Resources))]
        [IsOut]
        public string AttachmentId { get; set; }

        //======================================================

        /// <inheritdoc />
        public override void Execute([CanBeNull] int? optionID)
        {
            // Without a global connection there is nowhere to send the file, so the activity fails
            // with NotConnectedToMasterException before FilePath is used.
            if (MasterConnection.GlobalConnection == null)
                throw new NotConnectedToMasterException();

            // Reading Result blocks the calling thread until the asynchronous upload completes; if
            // the task fails, the error surfaces wrapped in an AggregateException.
            AttachmentId = MasterConnection.GlobalConnection.AddAnAttachmentAsync(ID, FilePath, CancellationToken).Result;
        }


    }

}
