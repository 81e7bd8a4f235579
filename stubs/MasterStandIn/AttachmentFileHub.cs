// Stand-in for the Master orchestrator's attachmentFileHub (not rebuilt): queue item attachments
// are uploaded and downloaded as byte streams, listed, attached again to another item and removed,
// as 064's QueueHubConnection calls them.
using System.Text.Json;
using Microsoft.AspNetCore.SignalR;

namespace MasterStandIn;

public record AttachmentEntry(int Id, int ItemId, string NameWithExtension, byte[] Content);

public class AttachmentFileHub(Store store) : Hub
{
    /// <summary>Ids go back JSON-encoded inside the string, which the client decodes a second time.</summary>
    public async Task<string> AttachFileToQueueItem(string itemId, string fileName, IAsyncEnumerable<byte[]> content)
    {
        var item = Item(itemId);
        using var buffer = new MemoryStream();
        await foreach (var chunk in content)
            buffer.Write(chunk);
        return JsonSerializer.Serialize(store.AddAttachment(item.Id, fileName, buffer.ToArray()).Id.ToString());
    }

    public string AttachExsistFileToQueueItem(string itemId, string attachmentId)
    {
        var source = Attachment(attachmentId);
        return JsonSerializer.Serialize(store.AddAttachment(Item(itemId).Id, source.NameWithExtension, source.Content).Id.ToString());
    }

    public IEnumerable<object> GetAttachmentFiles(string itemId)
    {
        var id = Item(itemId).Id;
        return store.Attachments.Values.Where(a => a.ItemId == id).OrderBy(a => a.Id).Select(a => new
        {
            a.Id, a.NameWithExtension, Size = a.Content.LongLength,
            Name = Path.GetFileNameWithoutExtension(a.NameWithExtension), FileExtension = Path.GetExtension(a.NameWithExtension),
            HashSum = Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(a.Content))
        });
    }

    public void DeleteAttachmnetFileFromQueueItem(string itemId, string attachmentId)
    {
        var attachment = Attachment(attachmentId);
        if (attachment.ItemId != Item(itemId).Id || !store.Attachments.TryRemove(attachment.Id, out _))
            throw new HubException("Attachment not found.");
    }

    public async IAsyncEnumerable<byte[]> DownloadAttachmentFile(string itemId, string attachmentId)
    {
        var attachment = Attachment(attachmentId);
        if (attachment.ItemId != Item(itemId).Id)
            throw new HubException("Attachment not found.");
        foreach (var chunk in attachment.Content.Chunk(4096))
        {
            await Task.Yield();
            yield return chunk;
        }
    }

    private QueueEntry Item(string itemId)
        => int.TryParse(itemId, out var id) && store.QueueItems.TryGetValue(id, out var item) ? item : throw new HubException("Queue item not found.");

    private AttachmentEntry Attachment(string attachmentId)
        => int.TryParse(attachmentId, out var id) && store.Attachments.TryGetValue(id, out var a) ? a : throw new HubException("Attachment not found.");
}
