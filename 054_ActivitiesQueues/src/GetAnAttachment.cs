/*
 * Downloads one attachment of a queue item and returns its content as a single byte array. The
 * server call yields the file as an asynchronous stream of byte chunks. Execute waits for that
 * stream and then drains it through ConvertIAsyncEnumerableToByteArray, which concatenates the
 * chunks in arrival order.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Master;
using VALVINOR.Master.Exceptions;

using JetBrains.Annotations;
using System.Collections.Generic;

namespace Activities.Queues
{

    [LocalizableScreenName("GetAnAttachment_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("GetAnAttachment_Description", typeof(Properties.Resources))]
    [LocalizableRepresentation("GetAnAttachment_Representation", typeof(Properties.Resources))]
    [PathIndex(Parents = new[] { 20, 30, 100 })]
    public sealed class GetAnAttachment : QueueActivityWithId
    {
        /// <summary>
        /// Id of attachment.
        /// </summary>
        [LocalizableScreenName("QueueAttachmentActivity_AttachmentId_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("QueueAttachmentActivity_AttachmentId_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public string AttachmentId { get; set; }



        /// <summary>
        /// Dictionary with attach files. Key is name of file and value is bytes of file
        /// </summary>
        [LocalizableScreenName("QueueAttachmentActivity_FileBytes_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("QueueAttachmentActivity_FileBytes_Description", typeof(Properties.Resources))]
        [IsOut]
        public byte[] FileBytes { get; set; }

        //======================================================

        /// <inheritdoc />
        public override void Execute([CanBeNull] int? optionID)
        {
            // Fails with NotConnectedToMasterException when there is no global master connection.
            if (MasterConnection.GlobalConnection == null)
                throw new NotConnectedToMasterException();

            // Result waits only for the stream object itself; the chunks are read afterwards,
            // during the conversion below.
            IAsyncEnumerable<byte[]> bytes = MasterConnection.GlobalConnection.DownloadAttachmentFromQueueItemAsync(ID, AttachmentId, CancellationToken).Result;

            // Blocking on Result here pulls every chunk before the activity ends, so FileBytes
            // holds the whole file when Execute returns.
            FileBytes = ConvertIAsyncEnumerableToByteArray(bytes).Result;
        }

        // Copies each chunk into a growing List<byte> in the order received and returns it as an
        // array. For example, chunks of 3 and 2 bytes give a 5-byte result with the first chunk's
        // bytes first, and an empty stream yields an empty array.
        async Task<byte[]> ConvertIAsyncEnumerableToByteArray(IAsyncEnumerable<byte[]> asyncEnumerable)
        {
            List<byte> result = new List<byte>();

            await foreach (var bytes in asyncEnumerable)
            {
                result.AddRange(bytes);
            }

            return result.ToArray();
        }
    }

}
