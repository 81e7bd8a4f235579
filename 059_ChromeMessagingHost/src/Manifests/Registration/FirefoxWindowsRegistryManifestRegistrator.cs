using Microsoft.Win32;
using System.Runtime.Versioning;

namespace ChromeMessagingHost.Manifests.Registration
{
    /// <summary>
    /// Registers native messaging host for Firefox in windows registry
    /// </summary>
    [SupportedOSPlatform("windows")]
    internal class FirefoxWindowsRegistryManifestRegistrator : WindowsRegistryManifestRegistrator
    {
        /// <summary>
        /// Initializes a new instance of <see cref="FirefoxWindowsRegistryManifestRegistrator"/> class.
        /// </summary>
        /// <param name="manifestSerializer">The manifest serializer.</param>
        public FirefoxWindowsRegistryManifestRegistrator(Serialization.IManifestSerializer manifestSerializer) : base(manifestSerializer) { }

        /// <summary>
        /// Gets the name of the native messaging host.
        /// </summary>
        protected override string HostName => "com.evvivio.firefoxmessaginghost";

        /// <summary>
        /// Gets the HKEY_CURRENT_USER registry path for native messaging host key.
        /// </summary>
        protected override string RegistryKeyPath => @"SOFTWARE\Mozilla\NativeMessagingHosts\" + HostName;
    }
}
