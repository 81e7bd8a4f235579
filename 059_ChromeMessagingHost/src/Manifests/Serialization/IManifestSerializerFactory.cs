using ChromeMessagingHost.Enums;

namespace ChromeMessagingHost.Manifests.Serialization
{
    /// <summary>
    /// Manifest serializer factory
    /// </summary>
    internal interface IManifestSerializerFactory
    {
        /// <summary>
        /// Gets the proper manifest serializer depending on browser target.
        /// </summary>
        /// <param name="browser">The browser type.</param>
        /// <returns>Proper manifest serializer depending on browser target</returns>
        IManifestSerializer GetSerializer(Browser browser);
    }
}
