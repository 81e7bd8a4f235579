/*
 * Seven task queue item states, valued from New = 0 through Stopped = 6.
 */
namespace VALVINOR.Master.Enum
{
    public enum TaskQueueItemStatus
    {
        New,

        Processing,

        Succeed,

        Failed,

        TimedOut,

        Canceled,

        Stopped
    }
}
