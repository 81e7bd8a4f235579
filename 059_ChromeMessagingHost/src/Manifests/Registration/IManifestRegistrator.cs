using ChromeMessagingHost.Manifests.Serialization;

namespace ChromeMessagingHost.Manifests.Registration
{
    /// <summary>
    /// Performs the registration of native messaging host
    /// </summary>
    internal interface IManifestRegistrator 
    {
        /// <summary>
        /// Creates and saves the manifest file and then registers it in the browser (performs platform-depended registration).
        /// </summary>
        /// <param name="nativeHostFilePath">The native host executable file path.</param>
        /// <param name="id">The extension (browser's plugin) id.</param>
        void Register(string nativeHostFilePath, string id);
        /// <summary>
        /// Unregisters previously registered manifest.
        /// </summary>
        void Unregister();
    }
}
