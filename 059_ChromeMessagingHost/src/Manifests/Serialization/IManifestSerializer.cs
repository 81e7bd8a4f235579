namespace ChromeMessagingHost.Manifests.Serialization
{
    /// <summary>
    /// Serializes Manifest
    /// </summary>
    internal interface IManifestSerializer
    {
        /// <summary>
        /// Creates and writes native messaging host manifest file.
        /// </summary>
       void WriteManifest(Stream stream, string hostName, string nativeHostFilePath, string description, IEnumerable<string> allowedOrigins);
    }
}
