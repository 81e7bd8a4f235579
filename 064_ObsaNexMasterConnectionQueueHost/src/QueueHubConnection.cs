/*
 * Wraps a SignalR hub connection for queue-item attachments. Each operation is one hub invocation
 * by method name that returns raw JSON; uploads stream a local file to the server in chunks, and
 * downloads hand back the server's chunk stream.
 */
namespace ObsaNex.MasterConnection.QueueHost; 

using System.IO.Abstractions;
using System.Text.Json;
using Microsoft.AspNetCore.SignalR.Client;

public class QueueHubConnection : HubConnectionWrapper, IQueueHubConnection
{
    private readonly IFileSystem _fileSystem;

    public QueueHubConnection(HubConnection hubConnection, Uri serverUri) : base(hubConnection, serverUri)
    {
        _fileSystem = new FileSystem();
    }

    /// <summary>
    /// Only the file name is sent, so /tmp/report.pdf sends report.pdf. The contents stream from
    /// ReadFileAsync, which opens the file only when the upload starts enumerating it.
    /// </summary>
    public Task<JsonElement> AddAnAttachmentAsync(string itemId, string filePath, CancellationToken cancellationToken = default)
        => Connection.InvokeAsync<JsonElement>("AttachFileToQueueItem",
            itemId,
            Path.GetFileName(filePath),
            ReadFileAsync(filePath),
            cancellationToken: cancellationToken);

    /// <summary>
    /// ReadAllAsync turns the server's channel into a sequence that ends when the server completes
    /// the stream.
    /// </summary>
    public async Task<IAsyncEnumerable<byte[]>> DownloadAttachmentFromQueueItemAsync(string itemId,
        string attachmentId, CancellationToken cancellationToken = default)
        => (await Connection.StreamAsChannelAsync<byte[]>("DownloadAttachmentFile",
            itemId, attachmentId, cancellationToken: cancellationToken))
            .ReadAllAsync(cancellationToken: cancellationToken);

    public Task<JsonElement> GetAttachmentFilesFromQueueItemAsync(string itemId, CancellationToken cancellationToken = default)
        => Connection.InvokeAsync<JsonElement>("GetAttachmentFiles", itemId, cancellationToken: cancellationToken);

    public Task DeleteAttachmentFileFromQueueItem(string itemId, string attachmentId, CancellationToken cancellationToken = default)
        => Connection.InvokeAsync("DeleteAttachmnetFileFromQueueItem", itemId, attachmentId, cancellationToken: cancellationToken);

    public Task<JsonElement> SetAttachAnAttachmentAsync(string itemId, string attachmentId, CancellationToken cancellationToken = default)
        => Connection.InvokeAsync<JsonElement>("AttachExsistFileToQueueItem",
            itemId,
            attachmentId,
            cancellationToken: cancellationToken);

    protected override async ValueTask DisposeAsync(bool disposing)
    {
        await Connection.StopAsync();
        await Connection.DisposeAsync();
    }

    /// <summary>
    /// Each read is copied into a new array because the shared buffer is overwritten by the next
    /// read. A 10000-byte file with the default size yields 4096, 4096 and 1808 bytes, and an empty
    /// file yields nothing.
    /// </summary>
    async IAsyncEnumerable<byte[]> ReadFileAsync(string filePath, int bufferSize = 4096)
    {
        using var file = _fileSystem.File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);

        var buffer = new byte[bufferSize];
        while (true)
        {
            var readBytes = await file.ReadAsync(buffer, 0, buffer.Length);

            if (readBytes <= 0)
                break;

            var result = new byte[readBytes];
            Array.Copy(buffer, result, readBytes);
            yield return result;
        }
    }
}
