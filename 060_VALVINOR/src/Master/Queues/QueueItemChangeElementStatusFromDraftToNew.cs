/*
 * Request data holding a queue item ID and a dictionary of values.
 */
namespace VALVINOR.Master.Queues;

public sealed class QueueItemChangeElementStatusFromDraftToNew
{
    public QueueItemChangeElementStatusFromDraftToNew()
    {
    }

    public string QueueItemId { get; set; }

    public Dictionary<string, object> Data { get; set; }
}
