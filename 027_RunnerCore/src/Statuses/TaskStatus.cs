/*
 * Names task states, numbered from zero by declaration order, so Inactive is the default.
 */
using System.Threading.Tasks;

namespace Runner.Core.Statuses
{
    /// <summary>
    /// Within this namespace the name binds to this enum, not to the imported
    /// System.Threading.Tasks one.
    /// </summary>
    public enum TaskStatus
    {
        Inactive,
        Ready,
        Running,
        Waiting,
        Complete,
        Failed,
        Canceled,
        Expected,
        Busy,
        Created,
        Disabled,
        Element,
        Empty,
        Error,
        Executing,
        Faulted,
        Free,
        InProgress,
        InQueue,
        NetworkError,
        New,
        NotStarted,
        Stopped,
        StopRequestWaiting,
        Unloaded,
        UpdateRequired
    }
}
