using Microsoft.Win32;
using System.Runtime.Versioning;


namespace ChromeMessagingHost.Manifests.Registration
{
    /// <summary>
    /// Registers native messaging host for Chrome in windows registry
    /// </summary>
    [SupportedOSPlatform("windows")]
    internal class ChromeWindowsRegistryManifestRegistrator : WindowsRegistryManifestRegistrator
    {
        /// <summary>
        /// Initializes a new instance of <see cref="ChromeWindowsRegistryManifestRegistrator"/> class.
        /// </summary>
        /// <param name="manifestSerializer">The manifest serializer.</param>
        public ChromeWindowsRegistryManifestRegistrator(Serialization.IManifestSerializer manifestSerializer) : base(manifestSerializer) { }

        /// <summary>
        /// Gets the name of the native messaging host.
        /// </summary>
        protected override string HostName => "com.evvivio.chromemessaginghost";

        /// <summary>
        /// Gets the HKEY_CURRENT_USER registry path for native messaging host key.
        /// </summary>
        protected override string RegistryKeyPath => @"SOFTWARE\Google\Chrome\NativeMessagingHosts\" + HostName;
    }
}
