using Microsoft.AspNetCore.Http;
using System.Threading;
using System.Threading.Tasks;

namespace VALVINOR.Master.IDP
{
    /// <summary>
    /// Master IDP Api contract
    /// </summary>
    public interface IMasterIDP : IMasterStatus
    {
        /// <summary>
        /// Asynchronously sends a file to an IDP process in a master and returns a Base64 file.
        /// </summary>
        /// <param name="processName">Process name from design time</param>
        /// <param name="file">File with sync or async process type.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Base64 file.</returns>
        Task<string> SendToIDPProcessAsync(
            string processName,
            IFormFile file,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Asynchronously sends a file to recognition with a template in a master and returns a Base64 file.
        /// </summary>
        /// <param name="templateName">Recognition template name that localized in assets/master/templates/name/version</param>
        /// <param name="file">File to recognize</param>
        /// <param name="cancelationToken">Cancellation token.</param>
        /// <returns>Base64 file.</returns>
        Task<string> RecognizeByTemplateAsync(
            string templateName,
            IFormFile file,
            CancellationToken cancelationToken = default);

        /// <summary>
        /// Asynchronously gets IDP process result by id in a master and returns a Base64 file.
        /// </summary>
        /// <param name="id">id of loaded file</param>
        /// <param name="cancelationToken">Cancellation token.</param>
        /// <returns>Base64 zip file.</returns>
        Task<string> GetFromIDPProcessAsync(
            string id,
            CancellationToken cancelationToken = default);
    }
}
