/*
 * Downloads a URL as text or bytes through one static HttpClient; request failures and
 * cancellation propagate to the caller.
 */
using System.Net.Http;
using Runner.Core.Models.Statuses;

namespace Runner.Core.Services
{
    public class HttpClientService : IHttpClientService
    {
        /// <summary>
        /// Static, so every instance of the service shares one client and its connection pool.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();

        public async Task<string> DownloadStringAsync(string url, CancellationToken cancellationToken)
        {
            return await _httpClient.GetStringAsync(url, cancellationToken);
        }

        public async Task<byte[]> DownloadByteArrayAsync(string url, CancellationToken cancellationToken)
        {
            return await _httpClient.GetByteArrayAsync(url, cancellationToken);
        }
    }
}
