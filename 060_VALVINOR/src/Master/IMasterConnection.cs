using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VALVINOR.Master.Data;
using VALVINOR.Master.Queues;

namespace VALVINOR.Master
{
    /// <summary>
    /// A connection to the Master server as activities use it: queues and data, plus the queue item
    /// attachments and drafts. Implementations may also offer IMasterTask and IMasterIDP.
    /// </summary>
    public interface IMasterConnection : IMasterQueue, IMasterData
    {
        /// <summary>
        /// Moves a draft queue item to the new status, filling its fields from inputData.
        /// </summary>
        Task ChangeElementStatusFromDraftToNew(
            string itemId,
            Dictionary<string, object> inputData = default,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Uploads a file as an attachment of the queue item and returns the attachment id.
        /// </summary>
        Task<string> AddAnAttachmentAsync(
            string itemId,
            string filePath,
            CancellationToken cancellationToken = default);

        Task DeleteAttachmentFileFromQueueItem(
            string itemId,
            string attachmentId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Streams the attachment's content in chunks.
        /// </summary>
        Task<IAsyncEnumerable<byte[]>> DownloadAttachmentFromQueueItemAsync(
            string itemId,
            string attachmentId,
            CancellationToken cancellationToken = default);

        Task<IEnumerable<QueueItemAttachmentFileModel>> GetAttachmentFilesFromQueueItemAsync(
            string itemId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Attaches an already uploaded attachment to the queue item.
        /// </summary>
        Task<string> SetAttachAnAttachment(
            string itemId,
            string attachmentId,
            CancellationToken cancellationToken = default);
    }
}
