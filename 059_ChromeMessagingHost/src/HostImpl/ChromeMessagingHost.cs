/*
 * Treats Chrome as running only while both the parent and the grandparent of this host process are
 * alive. It also builds a pipe name for each user from the current user name.
 */
using System.Diagnostics;
using ChromeMessagingHost.NativeMessagingCore.Receivers;
using System.Runtime.Versioning;
using ObsaNex.Helpers;

namespace ChromeMessagingHost.HostImpl
{
    /// <summary>
    /// Native messaging host
    /// </summary>
    internal class ChromeMessagingHost : NativeMessagingCore.Host
    {
        internal override string BrowserProcessName => "chrome.exe";
        /// <summary>
        /// Backslashes, hyphens and dots in the user name become underscores. For example,
        /// "DOM\a-b.c" gives "chromeMessagingPipe_DOM_a_b_c".
        /// </summary>
        internal override string DefaultPipeName => $"chromeMessagingPipe_{CurrentUserName.Replace("\\", "_").Replace("-", "_").Replace(".", "_")}";
        /// <summary>
        /// Initializes a new instance of the <see cref="ChromeMessagingHost"/> class.
        /// </summary>          
        public ChromeMessagingHost(IClientMessageReceiver messageReceiver, IProcessFunctions processFunctions) : base(messageReceiver, processFunctions)
        {
        }

        protected override bool IsBrowserRunning()
        {
            using var thisProcess = Process.GetCurrentProcess();
            using var parent = ProcessFunctions.GetParent(thisProcess);
            // The grandparent is looked up only when the parent was found. Otherwise it stays
            // null.
            using var parentParent = parent != null ? ProcessFunctions.GetParent(parent) : null;

            // A null process makes "?.HasExited == false" evaluate to false, so a missing parent
            // or grandparent counts as the browser not running.
            return parent?.HasExited == false && parentParent?.HasExited == false;
        }
    }

}
