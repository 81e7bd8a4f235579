/*
 * Finds web links in a message's text and attaches a hyperlink content item for each, and opens a
 * URL in the system's default handler. ScanHyperlinkAsync joins all text parts, runs the link
 * pattern over the joined text, then awaits each new item's icon and description download in turn
 * before adding it to the message. The title and favicon patterns are exposed for use elsewhere.
 */
using System.Diagnostics;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.Content;

namespace Runner.Core.Services
{
    public partial class HyperlinkService : IHyperlinkService
    {
        public async Task ScanHyperlinkAsync(IMessage? message)
        {
            if (message == null)
            {
                return;
            }

            var sb = new StringBuilder();
            // Each text part goes on its own line, so a link cannot run across two parts; a null
            // text adds only a line break.
            foreach (var nextContent in message.AllContent.Where(nextContent => nextContent is TextContent))
            {
                sb.AppendLine((nextContent as TextContent)?.TextMessage);
            }
            var htmlMessage = sb.ToString();

            var collection = ParseHyperlinkGeneratedRegex().Matches(htmlMessage);
            if (collection.Count > 0)
            {
                var hyperlinks = collection.Select(link => new HyperlinkContent(link.Value));
                foreach (var link in hyperlinks)
                {
                    // Links are processed one after another, and a repeated URL yields a repeated
                    // content item.
                    await link.DownloadIconAndDescriptionAsync();
                    message.AllContent.Add(link);
                }
            }
        }

        [GeneratedRegex(@"(http|ftp|https):\/\/([\w_-]+(?:(?:\.[\w_-]+)+))([\w.,@?^=%&:\/~+#-]*[\w@?^=%&\/~+#-])", RegexOptions.IgnoreCase)]
        public static partial Regex ParseHyperlinkGeneratedRegex();

        /// <summary>
        /// Получить титул по тегу title
        /// </summary>
        [GeneratedRegex("(?<=<title>)(.*?)(?=</title>)", RegexOptions.IgnoreCase)]
        public static partial Regex ParseHtmlTitleGeneratedRegex();

        /// <summary>
        /// Matches "/favicon" plus any four characters, e.g. "/favicon.ico".
        /// </summary>
        [GeneratedRegex(@"\/favicon.{4}", RegexOptions.IgnoreCase)]
        public static partial Regex ParseFaviconGeneratedRegex();

        public static void OpenUrl(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch
            {
                // Reached only when starting the URL directly throws; other systems get
                // PlatformNotSupportedException.
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    // When launched through the command shell on Windows, "&" is escaped as "^&"
                    // so the link is not cut at the first query separator.
                    url = url.Replace("&", "^&");
                    Process.Start(new ProcessStartInfo("cmd", $"/c start {url}") { CreateNoWindow = true });
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    Process.Start("xdg-open", url);
                }
                else
                {
                    throw new PlatformNotSupportedException();
                }
            }
        }
    }
}
