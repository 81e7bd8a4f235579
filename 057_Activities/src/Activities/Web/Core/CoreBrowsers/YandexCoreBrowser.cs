/*
 * Starts Yandex Browser for the core browser layer and closes it by the same platform-specific
 * process name. RunCoreBrowser adds the requested incognito flag or --new-window. It then appends
 * the service's spinner value, a '#', and the Base64 of the UTF-8 JSON of a LaunchInfo.
 */
using System.Diagnostics;
using System;
using System.Text;
using System.Text.Json;
using Web.Core;
using ObsaNex.Helpers;

namespace Activities.Web.Core.CoreBrowsers
{
    /// <summary>
    ///     Yandex core browser
    /// </summary>
    public sealed class YandexCoreBrowser : ChromeCoreBrowser
    {
        private const string IncognitoArg = "--incognito";
        private const string BrowserNameConst = "Yandex";

        /// <summary>
        /// Hides the inherited member; a base-typed reference still reads the inherited value.
        /// </summary>
        public new string BrowserName { get { return BrowserNameConst; } }

        public static new string ProcessName => OperatingSystem.IsWindows() ? "browser.exe" : "yandex-browser-stable";
        public override Process RunCoreBrowser(string launchArguments, string incognitoArg)
        {
            // Captured before flags are added, so LaunchInfo holds the caller's original
            // arguments.
            var launchInfo = new LaunchInfo(launchArguments, webHostMessageService.GetInstanceId());
            var jsonLaunchInfo = JsonSerializer.Serialize(launchInfo);
            var base64JsonLaunchInfo = Convert.ToBase64String(Encoding.UTF8.GetBytes(jsonLaunchInfo));

            // Incognito is appended to arguments that lack it, including null arguments.
            if (incognitoArg != null && (launchArguments == null || !launchArguments.Contains(incognitoArg)))
            {
                launchArguments = launchArguments + " " + incognitoArg;
            }
            else if (launchArguments != null && launchArguments.Contains(IncognitoArg))
            {
                // Reached when no flag was requested but --incognito is already present; the
                // arguments stay unchanged.
                launchArguments = (launchArguments) ?? "";
            }
            else {
                // For example, "--start-maximized" becomes "--start-maximized --new-window", and
                // null becomes " --new-window".
                launchArguments = launchArguments + " --new-window";
            }

            launchArguments = $"{launchArguments} {webHostMessageService.DefaultSpinner}#{base64JsonLaunchInfo}";
            return ProcessHelper.Start(ProcessName, launchArguments);
        }
        public override void CloseBrowser()
        {
            CloseCoreBrowser(ProcessName);
        }
    }
}
