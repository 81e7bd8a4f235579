using System.Runtime.Versioning;

namespace ChromeMessagingHost.Manifests.Registration
{
    /// <summary>
    /// Creates symbolic link for native messaging manifest in a "native messaging manifests" dir of some browser
    /// </summary>
    [SupportedOSPlatform("linux")]
    internal abstract class LinuxManifestRegistrator : ManifestRegistrator
    {
        /// <summary>
        /// Initializes a new instance of <see cref="LinuxManifestRegistrator"/> class.
        /// </summary>
        /// <param name="manifestSerializer">The manifest serializer.</param>
        protected LinuxManifestRegistrator(Serialization.IManifestSerializer manifestSerializer) : base(manifestSerializer) { }

        /// <summary>
        /// Gets the target native messaging manifests dir.
        /// </summary>
        protected abstract string TargetDirectoryPath { get; }

        /// <summary>
        /// Registers the manifest by creatring the symbolic link
        /// </summary>
        /// <param name="manifestFilePath">Manifest file path</param>
        protected override void RegisterCore(string manifestFilePath)
        {
            // The link path is the browser's target directory plus the manifest file name, which
            // on Linux is "<HostName>.json".
            FileInfo symbolicLinkInfo = GetSymbolicLinkInfo();
            // An existing link or file at that path is removed first, because
            // File.CreateSymbolicLink fails if the path is already taken; re-registering therefore
            // replaces the old link.
            if (symbolicLinkInfo.Exists)
            {
                symbolicLinkInfo.Delete();
            }
            // The browser's directory may not exist yet on a fresh profile, so it is created
            // before the link; Create does nothing if it is already there.
            symbolicLinkInfo.Directory?.Create();
            _ = File.CreateSymbolicLink(symbolicLinkInfo.FullName, manifestFilePath);
        }

        /// <summary>
        /// Unregisters previously registered manifest by deleting the symbolic link.
        /// </summary>
        public override void Unregister()
        {
            // Unregistering when nothing was registered is a no-op rather than an error.
            FileInfo symbolicLinkInfo = GetSymbolicLinkInfo();
            if (symbolicLinkInfo.Exists)
            {
                symbolicLinkInfo.Delete();
            }
        }

        /// <summary>
        /// Gets <see cref="FileInfo" /> for symbolic link that points to real native messaging manifest
        /// </summary>
        /// <returns><see cref="FileInfo" /> for symbolic link that points to real native messaging manifest</returns>
        private FileInfo GetSymbolicLinkInfo() => new(Path.Combine(TargetDirectoryPath, GetManifestFileName()));
    }
}
