using System.Runtime.Versioning;

namespace ChromeMessagingHost.Manifests.Registration
{
    /// <summary>
    /// Creates symbolic link in the Yandex's native messaging manifest dir
    /// </summary>
    [SupportedOSPlatform("linux")]
    internal class YandexLinuxManifestRegistrator : LinuxManifestRegistrator
    {
        /// <summary>
        /// Initializes a new instance of <see cref="YandexLinuxManifestRegistrator"/> class.
        /// </summary>
        /// <param name="manifestSerializer">The manifest serializer.</param>
        public YandexLinuxManifestRegistrator(Serialization.IManifestSerializer manifestSerializer) : base(manifestSerializer) { }

        /// <summary>
        /// Gets the name of the native messaging host.
        /// </summary>
        protected override string HostName => "com.evvivio.yandexmessaginghost";

        /// <summary>
        /// Gets the Yandex's native messaging manifest target dir.
        /// </summary>
        protected override string TargetDirectoryPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "yandex-browser", "NativeMessagingHosts");
    }
}
