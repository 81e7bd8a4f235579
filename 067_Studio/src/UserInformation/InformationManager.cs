/*
 * At application startup, reads the installed native messaging host version for the Chrome and
 * Firefox providers. It queues an error message naming the browser when that version is too low.
 */
using Desktop.Core.Helpers;
using Splat;
using LocalizationUI = Studio.LocalizationUI;

namespace Studio.UserInformation
{
    internal static class InformationManager
    {
        internal static void OnApplicationStartUp(System.Windows.Window window)
        {
            var processFunctions = Locator.Current.GetRequiredService<ObsaNex.Helpers.IProcessFunctions>(null);
            foreach (var provider in new Studio.Assistive.InstallableExtension.ChromiumExtensionProvider[]
            {
                new Studio.Assistive.InstallableExtension.GoogleChromeWindowsExtensionProvider(processFunctions),
                new Studio.Assistive.InstallableExtension.MozillaFirefoxWindowsExtensionProvider(processFunctions)
            })
            {
                CheckChromeNativeMessagingHostVersion(window, provider);
            }
        }

        private static void CheckChromeNativeMessagingHostVersion(System.Windows.Window window, Studio.Assistive.InstallableExtension.ChromiumExtensionProvider provider)
        {
            // If the version cannot be read, that browser is skipped silently.
            if (!provider.GetProductVersionChromeNativeMessagingHost(out int major, out int minor, out var _, out var _))
            {
                return;
            }
            // Only major version 1 is tested. For example, 1.0 warns, while 1.1, 0.9 and 2.0 do
            // not.
            if (major == 1 && minor < 1)
            {
                // InvokeAsync queues the message on the window's dispatcher instead of showing it
                // during the startup loop.
                window.Dispatcher.InvokeAsync(() => UI.Windows.MessageBoxes.ShowError(window, string.Format(LocalizationUI.Messages.Information_NativeMessagingHost_LowVersion_Message, provider.BrowserDisplayName), LocalizationUI.Messages.Message_Attention, "", false));
            }
        }
    }
}
