using ChromeMessagingHost.Manifests.Serialization;
using System.Runtime.Versioning;

namespace ChromeMessagingHost.Manifests.Registration
{
    /// <summary>
    /// Performs the registration of native messaging host
    /// </summary>
    internal abstract class ManifestRegistrator : IManifestRegistrator
    {
        /// <summary>
        /// The manifest serializer
        /// </summary>
        private readonly IManifestSerializer _manifestSerializer;

        /// <summary>
        /// Gets the name of the native messaging host.
        /// </summary>
        protected abstract string HostName { get; }

        /// <summary>
        /// Unregisters previously registered manifest.
        /// </summary>
        public abstract void Unregister();

        /// <summary>
        /// Performes the platform-depended registration.
        /// </summary>
        /// <param name="manifestFilePath">The manifest file path.</param>
        protected abstract void RegisterCore(string manifestFilePath);

        /// <summary>
        /// Initializes a new instance of <see cref="ManifestRegistrator"/> class.
        /// </summary>
        /// <param name="manifestSerializer">The manifest serializer.</param>
        protected ManifestRegistrator(IManifestSerializer manifestSerializer) => this._manifestSerializer = manifestSerializer;

        /// <summary>
        /// Creates and saves the manifest file and then registers it in the browser (performs platform-depended registration).
        /// </summary>
        /// <param name="nativeHostFilePath">The native host extensionFilePath.</param>
        /// <param name="id">The extension (browser's plugin) id.</param>
        public void Register(string nativeHostFilePath, string id)
        {
            // The manifest always lives next to the running binaries, under
            // AppContext.BaseDirectory, so that directory must be writable.
            string manifestFilePath = GetManifestFilePath();
            // File.Create truncates any previous manifest, so calling Register twice rewrites the
            // file instead of appending.
            using (FileStream fileStream = File.Create(manifestFilePath))
            {
                // The stream is disposed before RegisterCore runs, so the file is complete on disk
                // before the registry value or symbolic link points to it. Only the single given
                // extension id is written as an allowed origin.
                _manifestSerializer.WriteManifest(fileStream, HostName, nativeHostFilePath, "ChromeMessagingHost", new[] { id });
            }
            // This must come after the write: on Linux it links to this path and on Windows it
            // stores this path.
            this.RegisterCore(manifestFilePath);
        }

        /// <summary>
        /// Gets the name of the manifest file.
        /// </summary>
        /// <returns>The manifest file name</returns>
        protected string GetManifestFileName() => OperatingSystem.IsWindows() ? $"{HostName}-manifest.json" : $"{HostName}.json";

        /// <summary>
        /// Gets the application manifest file path.
        /// </summary>
        /// <returns>The application manifest file path</returns>
        private string GetManifestFilePath() => Path.Combine(AppContext.BaseDirectory, GetManifestFileName());
    }
}
