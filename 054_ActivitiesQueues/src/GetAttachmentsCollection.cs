/*
 * Lists the attachment files of the queue item identified by the inherited ID and stores them in
 * ItemCollection. Execute requires the global master connection, waits synchronously for the
 * server's collection and copies it into a List.
 */
using System.Collections.Generic;
using System.Linq;

using VALVINOR.Core.Attributes;
using VALVINOR.Master;
using VALVINOR.Master.Exceptions;
using VALVINOR.Master.Queues;

using JetBrains.Annotations;

namespace Activities.Queues
{
    [LocalizableScreenName("GetAttachmentsCollection_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("GetAttachmentsCollection_Description", typeof(Properties.Resources))]
    [LocalizableRepresentation("GetAttachmentsCollection_Representation", typeof(Properties.Resources))]
    [PathIndex(Parents = new[] { 20, 30, 110 })]
    public sealed class GetAttachmentsCollection : QueueActivityWithId
    {
        /// <summary>
        /// Dictionary with attach files. Key is name of file and value is bytes of file
        /// </summary>
        [LocalizableScreenName("GetAttachmentsCollection_ItemCollection_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("GetAttachmentsCollection_ItemCollection_Description", typeof(Properties.Resources))]
        [IsOut]
        public List<QueueItemAttachmentFileModel> ItemCollection { get; set; }

        //======================================================

        /// <inheritdoc />
        public override void Execute([CanBeNull] int? optionID)
        {
            // Without a global connection the activity throws NotConnectedToMasterException.
            if (MasterConnection.GlobalConnection == null)
                throw new NotConnectedToMasterException();


            // Result blocks until the server replies, and ToList copies the returned sequence into
            // a new List, so an empty reply gives an empty list rather than null.
            ItemCollection = MasterConnection.GlobalConnection.GetAttachmentFilesFromQueueItemAsync(ID, CancellationToken).Result.ToList();
        }

    }

}
