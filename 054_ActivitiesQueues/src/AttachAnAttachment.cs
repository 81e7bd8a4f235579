/*
 * Links an existing attachment, named by AttachmentId, to the queue item identified by the
 * inherited ID, and stores the identifier the server returns in NewAttachmentId. The call goes
 * through the global master connection and is waited on synchronously, so the output is set by the
 * time Execute returns.
 */
using System.Threading;

using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Master;
using VALVINOR.Master.Exceptions;

using JetBrains.Annotations;

namespace Activities.Queues
{
    [LocalizableScreenName("AttachAnAttachment_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("AttachAnAttachment_Description", typeof(Properties.Resources))]
    [LocalizableRepresentation("AttachAnAttachment_Representation", typeof(Properties.Resources))]
    [PathIndex(Parents = new[] { 20, 30, 90 })]
    public sealed class AttachAnAttachment : QueueActivityWithId
    {
        /// <summary>
        /// Id of attachment.
        /// </summary>
        [LocalizableScreenName("QueueAttachmentActivity_AttachmentId_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("QueueAttachmentActivity_AttachmentId_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public string AttachmentId { get; set; }


        /// <summary>
        /// Id of new attachment
        /// </summary>
        [LocalizableScreenName("QueueAttachmentActivity_NewAttachmentId_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("QueueAttachmentActivity_NewAttachmentId_Description", typeof(Properties.Resources))]
        [IsOut]
        public string NewAttachmentId { get; set; }

        //======================================================

        /// <inheritdoc />
        public override void Execute([CanBeNull] int? optionID)
        {
            // Fails early with NotConnectedToMasterException when no global connection has been
            // set up.
            if (MasterConnection.GlobalConnection == null)
                throw new NotConnectedToMasterException();

            // Result blocks until the server responds, and errors from the task arrive wrapped in
            // an AggregateException. AttachmentId is marked required for the designer but is
            // passed on as it stands.
            NewAttachmentId = MasterConnection.GlobalConnection.SetAttachAnAttachment(ID, AttachmentId, CancellationToken).Result;
        }

    }

}
