using VALVINOR.Core;
using System.Threading;
using System.Threading.Tasks;

namespace VALVINOR.Remote
{
    /// <summary>
    /// Marks activities that could be executed remotely
    /// </summary>
    public interface IRemoteActivity
    {
        /// <summary>
        /// Get remote runtimer for that activity
        /// </summary>
        IRemoteRuntimer GetRemoteRuntimer(int? selectedOption);
    }

    /// <summary>
    /// Wrapper for remote methods for activity
    /// </summary>
    public interface IRemoteRuntimer
    {
        /// <summary>
        /// Execute activity remotely
        /// </summary>
        Task<Activity> ExecuteActivityRemotelyAsync(Activity activity, int? selectedOption, CancellationToken cancellationToken);
    }
}
