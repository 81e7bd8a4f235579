namespace VALVINOR.Master.Queues;

/// <summary>
/// Body of the extended push: a new queue item. InputData and Table are JSON text; dates are UTC.
/// </summary>
public class QueueItemPushApiInputData
{
    public string QueueName { get; set; }
    public string Data { get; set; }
    public int Priority { get; set; }
    public DateTime? PostponeDate { get; set; }
    public DateTime? DeadlineDate { get; set; }
    public string Comment { get; set; }
    public string Reference { get; set; }
    public bool IsReferenceUnique { get; set; }
    public string? InputData { get; set; }
    public string? Table { get; set; }
    public int? SlaTotal { get; set; }
}
