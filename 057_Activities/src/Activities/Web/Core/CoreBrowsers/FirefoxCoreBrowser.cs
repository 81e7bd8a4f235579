/*
 * Starts Firefox for the core browser layer and closes it again by the same platform-specific
 * process name. RunCoreBrowser adds either the caller's private-window flag or -new-window. It
 * then appends the service's spinner value, a '#', and the Base64 of the UTF-8 JSON of a
 * LaunchInfo.
 */
using System.Diagnostics;
using System;
using System.Text;
using System.Text.Json;
using ObsaNex.Helpers;
using Web.Core;

namespace Activities.Web.Core.CoreBrowsers
{
    /// <summary>
    ///     Firefox core browser
    /// </summary>
    public sealed class FirefoxCoreBrowser : ChromeCoreBrowser
    {
        private const string BrowserNameConst = "Firefox";
        private const string IncognitoArgFirefox = "-private-window";
        /// <summary>
        /// Hides the inherited member, so a reference typed as the base class still reads the
        /// inherited value.
        /// </summary>
        public new string BrowserName { get { return BrowserNameConst; } }
        public static new string ProcessName => OperatingSystem.IsWindows() ? "firefox.exe" : "firefox";
        public override Process RunCoreBrowser(string launchArguments, string incognitoArg)
        {
            // Built before any flag is added, so LaunchInfo carries the caller's arguments
            // unchanged.
            var launchInfo = new LaunchInfo(launchArguments, webHostMessageService.GetInstanceId());
            var jsonLaunchInfo = JsonSerializer.Serialize(launchInfo);
            var base64JsonLaunchInfo = Convert.ToBase64String(Encoding.UTF8.GetBytes(jsonLaunchInfo));

            // The private flag is appended when the caller's arguments are null or lack it.
            if (incognitoArg != null && (launchArguments == null || !launchArguments.Contains(incognitoArg)))
            {
                launchArguments = launchArguments + " " + incognitoArg;
            }
            else if (launchArguments != null && launchArguments.Contains(IncognitoArgFirefox))
            {
                // Reached when no flag was requested but the arguments already hold
                // -private-window; they are kept as they are.
                launchArguments = (launchArguments) ?? "";
            }
            else
            {
                // Null arguments here become " -new-window".
                launchArguments = launchArguments + " -new-window";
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
