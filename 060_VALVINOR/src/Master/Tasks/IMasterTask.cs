using System.Threading;
using System.Threading.Tasks;

namespace VALVINOR.Master.Tasks
{
    /// <summary>
    /// Master agent Api contract
    /// </summary>
    public interface IMasterTask : IMasterStatus
    {
        /// <summary>
        /// Allow to gracefully stop master agent task correctly. Checking stop flag.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns>Task stop flag</returns>
        Task<bool> CheckSoftStopFlag(
             CancellationToken cancellationToken = default);
    }
}
