using ChromeMessagingHost.NativeMessagingCore;
using System.Collections.Immutable;

namespace ChromeMessagingHost.Manifests.Serialization
{
    /// <summary>
    /// Serializes Manifest for Mozille browser's native messaging manifest file
    /// </summary>
    internal sealed class MozillaManifestJsonSerializer : ManifestJsonSerializer
    {
        /// <summary>
        /// Initializes a new instance of <see cref="MozillaManifestJsonSerializer"/> class.
        /// </summary>
        public MozillaManifestJsonSerializer() => JsonPropertiesToIgnore = ImmutableArray.Create("allowed_origins");

        /// <summary>
        /// Gets properties to ignore.
        /// </summary>
        protected override ImmutableArray<string> JsonPropertiesToIgnore { get; }

        /// <summary>
        /// Creates new instance of <see cref="Manifest"/> class based on passed in values.
        /// </summary>
        /// <param name="hostName">The host name.</param>
        /// <param name="nativeHostFilePath">The native host file path.</param>
        /// <param name="description">The description of the host.</param>
        /// <param name="allowedOrigins">The set of allowed origins (browser extensions).</param>
        /// <returns>Created <see cref="Manifest"/> instance.</returns>
        protected override Manifest CreateManifest(string hostName, string nativeHostFilePath, string description, IEnumerable<string> allowedOrigins)
        {
            // When the caller already passes an array it is reused as is; any other sequence is
            // copied once. An empty sequence yields a manifest with no allowed extensions. The
            // "allowed_origins" property is left out of the output through JsonPropertiesToIgnore,
            // so whatever goes in here is not written under that name for this browser.
            string[] allowedExtensions = (allowedOrigins as string[]) ?? allowedOrigins.ToArray();
            return new Manifest(hostName, description, nativeHostFilePath, allowedExtensions);
        }
    }
}
