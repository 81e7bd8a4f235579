/*
 * Checks whether the Yandex browser is alive by looking at the host's parent and grandparent
 * processes. On Linux the parent must also have the Yandex browser's process name.
 */
using ChromeMessagingHost.NativeMessagingCore.Receivers;
using ObsaNex.Helpers;
using System.Diagnostics;

namespace ChromeMessagingHost.HostImpl
{
    /// <summary>
    /// Native messaging host
    /// </summary>
    internal class YandexMessagingHost : NativeMessagingCore.Host
    {
        /// <summary>
        /// This is compared with the parent's ProcessName only on Linux.
        /// </summary>
        private const string ProcessNameYandexBrowser = "yandex_browser";

        /// <summary>
        /// The executable name here differs from the Linux process name held in
        /// ProcessNameYandexBrowser.
        /// </summary>
        internal override string BrowserProcessName => "browser.exe";
        internal override string DefaultPipeName => $"yandexMessagingPipe_{CurrentUserName.Replace("\\", "_").Replace("-", "_").Replace(".", "_")}";
        /// <summary>
        /// Initializes a new instance of the <see cref="YandexMessagingHost"/> class.
        /// </summary>          
        public YandexMessagingHost(IClientMessageReceiver messageReceiver, IProcessFunctions processFunctions) : base(messageReceiver, processFunctions)
        {
        }

        protected override bool IsBrowserRunning()
        {
            using var thisProcess = Process.GetCurrentProcess();
            using var parent = ProcessFunctions.GetParent(thisProcess);

            // The method returns early, before the grandparent lookup, when there is no parent or
            // when on Linux the parent is some other program.
            if (parent == null || (OperatingSystem.IsLinux() && parent.ProcessName != ProcessNameYandexBrowser)) return false;

            // This process is declared without using, so the finally block below disposes it.
            var parentParent = ProcessFunctions.GetParent(parent);

            try
            {
                // The property pattern fails on null, so a missing grandparent yields false.
                return parentParent is { HasExited: false };
            }
            finally
            {
                parentParent?.Dispose();
            }
        }
    }

}
