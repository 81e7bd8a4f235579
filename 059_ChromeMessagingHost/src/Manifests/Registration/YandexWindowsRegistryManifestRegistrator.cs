using Microsoft.Win32;
using System.Runtime.Versioning;

namespace ChromeMessagingHost.Manifests.Registration
{
    /// <summary>
    /// Registers native messaging host for Yandex in windows registry.
    /// </summary>
    [SupportedOSPlatform("windows")]
    internal class YandexWindowsRegistryManifestRegistrator : ChromeWindowsRegistryManifestRegistrator
    {
        /// <summary>
        /// Initializes a new instance of <see cref="YandexWindowsRegistryManifestRegistrator"/> class.
        /// </summary>
        /// <param name="manifestSerializer">The manifest serializer.</param>
        public YandexWindowsRegistryManifestRegistrator(Serialization.IManifestSerializer manifestSerializer) : base(manifestSerializer) { }

        /// <summary>
        /// Gets the name of the native messaging host.
        /// </summary>
        protected override string HostName => "com.evvivio.yandexmessaginghost";
    }
}
