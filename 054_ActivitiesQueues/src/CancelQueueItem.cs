/*
 * Cancels the queue item identified by the inherited ID through the global master connection,
 * sending the optional Comment as the reason. Execute produces no output and blocks until the
 * server call finishes.
 */
using System.Threading;

using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Master;
using VALVINOR.Master.Exceptions;
using VALVINOR.Master.Queues;

using JetBrains.Annotations;

namespace Activities.Queues
{
    [LocalizableScreenName("CancelQueueItem_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("CancelQueueItem_Description", typeof(Properties.Resources))]
    [LocalizableRepresentation("CancelQueueItem_Representation", typeof(Properties.Resources))]
    [Image(typeof(CancelQueueItem), "Activities.Queues.Icons.cancel_queue_item.svg")]
    [PathIndex(Parents = new[] { 20, 30, 50 })]
    public sealed class CancelQueueItem : QueueActivityWithId
    {
        /// <summary>
        /// Text explaining why cancel.
        /// </summary>
        [LocalizableScreenName("Comment_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("PushElement_Comment_Description", typeof(Properties.Resources))]
        public string Comment { get; set; }


        /// <inheritdoc />
        public override void Execute([CanBeNull] int? optionID)
        {
            // With no global connection the cancel request cannot be sent, so
            // NotConnectedToMasterException is thrown.
            if (MasterConnection.GlobalConnection == null)
                throw new NotConnectedToMasterException();

            // Wait blocks on the asynchronous cancel, and a failed task rethrows as an
            // AggregateException. Comment is not required and may be null.
            MasterConnection.GlobalConnection.CancelElementOfQueueAsync(ID, Comment, CancellationToken).Wait();
        }

    }

}
