/*
 * Declares cancellable downloads of a URL's body, either as raw bytes or as a string.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Runner.Core.Services;

public interface IHttpClientService
{
	Task<byte[]> DownloadByteArrayAsync(string url, CancellationToken cancellationToken);
	Task<string> DownloadStringAsync(string url, CancellationToken cancellationToken);
}
