/*
 * Async contract for reading and writing master data values and credentials, looked up by int id
 * or string key. Because it inherits IMasterStatus, it also exposes MasterVersion and the
 * connection Status. Every method takes an optional CancellationToken.
 */
using System.Threading;
using System.Threading.Tasks;

namespace VALVINOR.Master.Data
{
    public interface IMasterData : IMasterStatus
    {
        Task<string> GetValueByIdAsync(
            int id,
            CancellationToken cancellationToken = default);

        Task<string> GetValueByKeyAsync(
            string key,
            CancellationToken cancellationToken = default);

        Task<string> GetCredentialByIdAsync(
            int id,
            CancellationToken cancellationToken = default);

        Task<string> GetCredentialByKeyAsync(
            string key,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// The set methods change only the string value; the update methods below also take a
        /// DataType and an optional description.
        /// </summary>
        Task SetValueByIdAsync(
            int id,
            string value,
            CancellationToken cancellationToken = default);

        Task SetValueByKeyAsync(
            string key,
            string value,
            CancellationToken cancellationToken = default);

        Task UpdateDataByIdAsync(
            int dataId,
            string value,
            DataType type,
            string description = null,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// For both update methods, description defaults to null when a caller leaves it out.
        /// </summary>
        Task UpdateOrCreateDataByKeyAsync(
            string key,
            string value,
            DataType type,
            string description = null,
            CancellationToken cancellationToken = default);
    }
}
