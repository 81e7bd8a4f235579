/*
 * Contract for a client connection to the attachment hub of a master instance. It is started and
 * stopped, used to upload, attach, delete, list and download files belonging to queue items, and
 * disposed asynchronously when done.
 */
namespace ObsaNex.MasterConnection.QueueHost
{
    using System;
    using System.Collections.Generic;
    using System.Text.Json;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IQueueHubConnection : IAsyncDisposable
    {
        Task StartAsync(CancellationToken cancellationToken = default);

        Task StopAsync(CancellationToken cancellationToken = default);


        Task<JsonElement> AddAnAttachmentAsync(string itemId, string filePath,
            CancellationToken cancellationToken = default);

        Task<JsonElement> SetAttachAnAttachmentAsync(string itemId, string attachmentId,
            CancellationToken cancellationToken = default);

        Task DeleteAttachmentFileFromQueueItem(string itemId, string attachmentId,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// The outer task yields a stream whose chunks arrive only as it is enumerated; the other
        /// operations return their results as raw JSON.
        /// </summary>
        Task<IAsyncEnumerable<byte[]>> DownloadAttachmentFromQueueItemAsync(string itemId, string attachmentId,
            CancellationToken cancellationToken = default);

        Task<JsonElement> GetAttachmentFilesFromQueueItemAsync(string itemId,
            CancellationToken cancellationToken = default);
    }
}
