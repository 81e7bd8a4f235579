using ChromeMessagingHost.NativeMessagingCore.Receivers;
using ObsaNex.Helpers;

namespace ChromeMessagingHost.HostImpl
{
    /// <summary>
    /// Native messaging host
    /// </summary>
    internal class FirefoxMessagingHost : NativeMessagingCore.Host
    {
        internal override string BrowserProcessName => "firefox.exe";
        /// <summary>
        /// This uses the same user-name rewriting as the other hosts, with its own prefix, so each
        /// browser gets a distinct pipe per user.
        /// </summary>
        internal override string DefaultPipeName => $"firefoxMessagingPipe_{CurrentUserName.Replace("\\", "_").Replace("-", "_").Replace(".", "_")}";
        /// <summary>
        /// Initializes a new instance of the <see cref="FirefoxMessagingHost"/> class.
        /// </summary>          
        public FirefoxMessagingHost(IClientMessageReceiver messageReceiver, IProcessFunctions processFunctions) : base(messageReceiver, processFunctions)
        {
        }

        /// <summary>
        /// This never checks any process, so it always reports the browser as running.
        /// </summary>
        protected override bool IsBrowserRunning() => true;
    }

}
