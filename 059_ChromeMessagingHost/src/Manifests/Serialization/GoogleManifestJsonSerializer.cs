/*
 * Builds the native-messaging manifest for Chrome-style browsers. Each allowed extension ID is
 * turned into an origin string. The base writer then removes the allowed_extensions property from
 * the JSON before writing it.
 */
using System.Collections.Immutable;

using ChromeMessagingHost.NativeMessagingCore;

namespace ChromeMessagingHost.Manifests.Serialization;

internal class GoogleManifestJsonSerializer : ManifestJsonSerializer
{
    #region Public Constructors

    /// <summary>
    /// The list is fixed at construction, and the base class reads it during each WriteManifest
    /// call.
    /// </summary>
    public GoogleManifestJsonSerializer()
    {
        // For Python and Javascript Native Messaging Host
        // "allowed_extensions" cause errors.
        JsonPropertiesToIgnore = ImmutableArray.Create( "allowed_extensions" );
    }
    #endregion Public Constructors

    protected override ImmutableArray<string> JsonPropertiesToIgnore { get; }

    protected override Manifest CreateManifest( string hostName,
                                                    string nativeHostFilePath,
                                                    string description,
                                                    IEnumerable<string> allowedOrigins )
    {
        string[] allowedChromeExtensions = allowedOrigins.Select( id => "chrome-extension://" + id + "/" ).ToArray();
        return new Manifest( hostName, description, nativeHostFilePath, allowedChromeExtensions );
    }
}
