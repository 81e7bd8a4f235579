using Activities.Queues.Enums;

namespace VALVINOR.Master.Queues;

/// <summary>
/// Body of /api/Queues/ConfirmQueueItemProcessFinishExt: the outcome of processing a queue item.
/// OutputData is JSON text.
/// </summary>
public class QueueItemConfirmApiInputData
{
    public int Id { get; set; }
    public bool IsSuccess { get; set; }
    public string? ErrorComment { get; set; }
    public QueueItemErrorType? ErrorType { get; set; }
    public string? ErrorDetails { get; set; }
    public string? OutputData { get; set; }
}
