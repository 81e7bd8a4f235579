using System.Runtime.Versioning;

namespace ChromeMessagingHost.Manifests.Registration
{
    /// <summary>
    /// Creates symbolic link for native messaging manifest in the Chromium's native messaging manifest dir
    /// </summary>
    [SupportedOSPlatform("linux")]
    internal class ChromiumLinuxManifestRegistrator : LinuxManifestRegistrator
    {
        /// <summary>
        /// Initializes a new instance of <see cref="ChromiumLinuxManifestRegistrator"/> class.
        /// </summary>
        /// <param name="manifestSerializer">The manifest serializer.</param>
        public ChromiumLinuxManifestRegistrator(Serialization.IManifestSerializer manifestSerializer) : base(manifestSerializer) { }

        /// <summary>
        /// Gets the name of the native messaging host.
        /// </summary>
        protected override string HostName => "com.evvivio.chromemessaginghost";

        /// <summary>
        /// Gets the Chromium's native messaging manifests target dir.
        /// </summary>
        protected override string TargetDirectoryPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "chromium", "NativeMessagingHosts");
    }
}
