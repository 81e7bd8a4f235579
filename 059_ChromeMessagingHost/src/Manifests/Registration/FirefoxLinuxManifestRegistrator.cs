using System.Runtime.Versioning;

namespace ChromeMessagingHost.Manifests.Registration
{
    /// <summary>
    /// Creates symbolic link in the Firefox's native messaging manifest dir
    /// </summary>
    [SupportedOSPlatform("linux")]
    internal class FirefoxLinuxManifestRegistrator : LinuxManifestRegistrator
    {
        /// <summary>
        /// Initializes a new instance of <see cref="FirefoxLinuxManifestRegistrator"/> class.
        /// </summary>
        /// <param name="manifestSerializer">The manifest serializer.</param>
        public FirefoxLinuxManifestRegistrator(Serialization.IManifestSerializer manifestSerializer) : base(manifestSerializer) { }

        /// <summary>
        /// Gets the name of the native messaging host.
        /// </summary>
        protected override string HostName => "com.evvivio.firefoxmessaginghost";

        /// <summary>
        /// Gets the Mozilla's native messaging manifest target dir.
        /// </summary>
        protected override string TargetDirectoryPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".mozilla", "native-messaging-hosts");
    }
}
