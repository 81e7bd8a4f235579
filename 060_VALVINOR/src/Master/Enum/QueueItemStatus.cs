namespace VALVINOR.Master.Enum
{
    /// <summary>
    /// Explicit numbers keep values stable across stored and exchanged data. Processed, Failed,
    /// Canceled, TimedOut and Retried are the outcomes of an item that has left New and Processing.
    /// </summary>
    public enum QueueItemStatus
    {
        /// <summary>
        /// New item
        /// </summary>
        New = 0,

        /// <summary>
        /// Processing item
        /// </summary>
        Processing = 1,

        /// <summary>
        /// Processed item
        /// </summary>
        Processed = 2,

        /// <summary>
        /// Failed item
        /// </summary>
        Failed = 3,

        /// <summary>
        /// Canceled item
        /// </summary>
        Canceled = 4,

        /// <summary>
        /// Timed out item
        /// </summary>
        TimedOut = 5,

        /// <summary>
        /// Retried item
        /// </summary>
        Retried = 6,
    }
}
