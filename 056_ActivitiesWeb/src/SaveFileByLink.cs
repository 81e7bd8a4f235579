/*
 * Downloads a file from a link over HTTP and writes the response body to disk, exposing the path
 * actually written. The link is first normalized by GuardUrl and must then be an absolute URI.
 * When FilePath has no extension it is treated as a folder and the file name comes from the last
 * segment of the link, or of the final request URI when the link's own segment has no extension.
 * The class derives from Activity and uses no browser; every run shares one lazily created
 * HttpClientHandler.
 */
using System;
using System.Linq;
using System.IO;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using Activities.Web.Properties;
using BR.AN.PackagesServices;
using VALVINOR.Core.Activities.Trees;
using Browser = Web.Core.WebBrowser;
using System.Net.Http;
using System.Text.RegularExpressions;
using Web.Core.Enums;

namespace Activities.Web
{
    [LocalizableScreenName("SaveFileByLink_ScreenName", typeof(Resources))]
    [LocalizableRepresentation("SaveFileByLink_Representation", typeof(Resources))]
    [LocalizableDescription("SaveFileByLink_Description", typeof(Resources))]
    [Image(typeof(NavigateURL), "Activities.Web.Icons.save_file_by_link.svg")]
    [LocalizablePath("ABrowserActivity_Path", typeof(Resources))]
    [PathIndex(40, 170)]
    [PlatformCompatibility(PlatformCompatibilityTypes.WindowsCopy, PlatformCompatibilityTypes.CitrixCopy)]
    public class SaveFileByLink : Activity
    {
        /// <summary>
        /// A single handler per process, created on first use; each HttpClient below is built with
        /// disposeHandler false, so disposing the client leaves this shared handler usable for
        /// later runs.
        /// </summary>
        private static readonly Lazy<HttpMessageHandler> _handlerLazy = new Lazy<HttpMessageHandler>(() =>
        {
            return new HttpClientHandler();
        });

        [LocalizableScreenName("SaveFileByLink_Link_ScreenName", typeof(Resources))]
        [LocalizableDescription("SaveFileByLink_Link_Description", typeof(Resources))]
        [IsRequired(true)]
        public string Link { get; set; }

        [LocalizableScreenName("SaveFileByLink_FilePath_ScreenName", typeof(Resources))]
        [LocalizableDescription("SaveFileByLink_FilePath_Description", typeof(Resources))]
        [IsRequired(true)]
        [IsFilePathChooser(FileType.UnknownType, true)]
        public string FilePath { get; set; }

        [LocalizableScreenName("SaveFileByLink_OutputFilePath_ScreenName", typeof(Resources))]
        [LocalizableDescription("SaveFileByLink_OutputFilePath_Description", typeof(Resources))]
        [IsOut(true, false)]
        public string OutputFilePath { get; set; }

        public override void Execute(int? optionID)
        {
            var link = GuardUrl(Link);
            // A link that is still not absolute after GuardUrl throws InvalidOperationException
            // with no message; null or whitespace links come back from GuardUrl unchanged and fail
            // this check.
            if (!Uri.IsWellFormedUriString(link, UriKind.Absolute))
            {
                throw new InvalidOperationException();
            }
            // Starts as the given path and is replaced below only when FilePath has no extension.
            OutputFilePath = FilePath;
            // The folder the file goes into is created when missing: FilePath itself when it has no
            // extension (a folder to save into, see below), otherwise its parent.
            var folder = string.IsNullOrEmpty(System.IO.Path.GetExtension(FilePath)) ? FilePath : System.IO.Path.GetDirectoryName(FilePath);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            var handler = _handlerLazy.Value;
            using (var client = new HttpClient(handler, false))
            {
                // Result blocks this thread; with GetAsync's default completion option the whole
                // body is read into memory before it returns, and a cancelled token surfaces as an
                // AggregateException.
                using (HttpResponseMessage response = client.GetAsync(link, CancellationToken).Result)
                {
                    // A status outside 2xx throws HttpRequestException before any file is created.
                    response.EnsureSuccessStatusCode();
                    if (string.IsNullOrEmpty(System.IO.Path.GetExtension(FilePath)))
                    {
                        var uri = new Uri(link);
                        // Try to get extension from link before redirect
                        var fileName = uri.Segments[uri.Segments.Length - 1];
                        // Try to get extension from link after redirect
                        if (String.IsNullOrEmpty(System.IO.Path.GetExtension(fileName)))
                        {
                            fileName = response.RequestMessage.RequestUri.Segments[response.RequestMessage.RequestUri.Segments.Length - 1];
                        }
                        OutputFilePath = System.IO.Path.Combine(FilePath, fileName);
                    }
                    // File.Create overwrites any existing file at OutputFilePath.
                    using (var fs = File.Create(OutputFilePath))
                    {
                        response.Content.CopyToAsync(fs).Wait();
                    }
                }
            }
        }

        private static string GuardUrl(string url)
        {
            if (String.IsNullOrWhiteSpace(url))
            {
                return url;
            }
            // Only the http alternative is anchored to the start, so file: anywhere in the string
            // counts as a match.
            var urlRegex = new Regex(@"^http[s]?:|file:");
            // A string with neither a dot nor a colon gives -1 ≤ -1, so it is prefixed as well.
            if ((url.IndexOf(":") <= url.IndexOf(".") && !urlRegex.IsMatch(url)))
            {
                return "http://" + url;
            }
            return url;
        }
    }
}
