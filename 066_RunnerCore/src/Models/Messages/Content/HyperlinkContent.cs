/*
 * Represents a link in a message and, when asked, fetches the page to fill in a title and a small
 * favicon as base64. The constructor parses the URL and resolves the HTTP service from the Splat
 * locator. DownloadIconAndDescriptionAsync then makes every request through that service with one
 * shared cancellation token. Domain is rebuilt from Url on each read and serves both as Data and
 * as the base for favicon requests.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Runner.Core.Services;
using Splat;

namespace Runner.Core.Models.Messages.Content
{
    public class HyperlinkContent : IContent
    {
        private const string DefaultFaviconPath = "/favicon.ico";
        /// <summary>
        /// One 500 ms budget covers the page and favicon downloads together, since CancelAfter is
        /// set only once per call.
        /// </summary>
        private const int DownloadTimeoutMilliseconds = 500;
        private const int MaxSizeFaviconBytes = 65535;

        private readonly CancellationTokenSource _cts = new();

        private readonly IHttpClientService? _httpClientService;
        
        public Uri Url { get; set; }
        
        public string? Domain => GetDomainString();

        public string? Description { get; set; }

        public string? IconBase64 { get; set; }

        public ContentType ContentType => ContentType.Hyperlink;

        public bool HasParent => false;

        public string Data => Domain;

        public HyperlinkContent(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                // Null, empty or whitespace input throws here; other strings that are not absolute
                // URIs throw from the Uri constructor below.
                throw new ArgumentNullException(nameof(url));
            }
            _httpClientService = Locator.Current.GetService<IHttpClientService>();
            
            Url = new Uri(url);
        }

        public async Task DownloadIconAndDescriptionAsync()
        {
            if (_httpClientService is null)
                return;
            
            // Отмена загрузки при превышении тайм-аута
            _cts.CancelAfter(DownloadTimeoutMilliseconds);
            
            try
            {
                var html = await _httpClientService.DownloadStringAsync(Url.ToString(), _cts.Token);

                if (html is null)
                    return;

                // A failed regex match yields an empty string, not null, so Description becomes
                // empty when the page has no title.
                Description = HyperlinkService.ParseHtmlTitleGeneratedRegex().Match(html)?.Value;
                var faviconname = HyperlinkService.ParseFaviconGeneratedRegex().Match(html)?.Value;

                if (string.IsNullOrEmpty(faviconname))
                    faviconname = DefaultFaviconPath;

                try
                {
                    // The default favicon path is requested first. Only if that request throws is
                    // the path parsed from the page requested, and that path is the default again
                    // when none was found.
                    var iconData = await _httpClientService.DownloadByteArrayAsync(Domain + DefaultFaviconPath, _cts.Token);
                    if (iconData.Length <= MaxSizeFaviconBytes)
                        IconBase64 = Convert.ToBase64String(iconData);
                }
                catch
                {
                    var iconData = await _httpClientService.DownloadByteArrayAsync(Domain + faviconname, _cts.Token);
                    if (iconData.Length <= MaxSizeFaviconBytes)
                        IconBase64 = Convert.ToBase64String(iconData);
                }
            }
            catch
            {
                // Any failure, including the timeout, keeps a title already parsed or otherwise
                // sets an empty one, and clears the icon.
                Description ??= string.Empty;
                IconBase64 = string.Empty;                
            }
            finally
            {
                _cts.Dispose();
            }
        }
        
        /// <summary>
        /// Builds scheme, "://" and host, plus ":port" only when the port is not the default for
        /// http or https. For example, https with port 8443 ends in ":8443", while https with port
        /// 443 adds nothing.
        /// </summary>
        private string GetDomainString()
        {
            var domain = new StringBuilder();

            domain.Append($"{Url.Scheme}://{Url.Host}");

            if ((Url.Scheme == "https" && Url.Port == 443) ||
                (Url.Scheme == "http" && Url.Port == 80))
            {
                return domain.ToString();
            }

            domain.Append($":{Url.Port}");
            return domain.ToString();
        }
    }
}
