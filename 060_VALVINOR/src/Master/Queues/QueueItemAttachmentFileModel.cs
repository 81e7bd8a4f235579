namespace VALVINOR.Master.Queues;

/// <summary>
/// Plain data model for a file attached to a queue item; only Id is fixed after construction, every
/// other property can be reassigned.
/// </summary>
public class QueueItemAttachmentFileModel
{
    /// <summary>
    /// Record id. Immutable field.
    /// </summary>
    public int Id { get; init; }

    public string HashSum { get; set; }

    /// <summary>
    /// File size in bytes.
    /// </summary>
    public long Size { get; set; }

    /// <summary>
    /// The name of the file with extension.
    /// </summary>
    public string NameWithExtension { get; set; }

    /// <summary>
    /// File name without extension.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// File extension.
    /// </summary>
    public string FileExtension { get; set; }
}
