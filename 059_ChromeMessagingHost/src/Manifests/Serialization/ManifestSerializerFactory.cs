/*
 * Maps a Browser value to its manifest serializer. Chrome and Yandex share the Google serializer,
 * and Firefox gets the Mozilla one.
 */
using ChromeMessagingHost.Enums;
using ChromeMessagingHost.Properties;

namespace ChromeMessagingHost.Manifests.Serialization;

internal sealed class ManifestSerializerFactory : IManifestSerializerFactory
{
    #region Public Constructors

    public ManifestSerializerFactory()
    { }
    #endregion Public Constructors

    public IManifestSerializer GetSerializer( Browser browser )
    {
        // Unknown throws InvalidOperationException with a resource message. Any other unlisted
        // value throws ArgumentOutOfRangeException.
        return browser switch
        {
            Browser.Chrome => new GoogleManifestJsonSerializer(),
            Browser.Firefox => new MozillaManifestJsonSerializer(),
            Browser.Yandex => new GoogleManifestJsonSerializer(),
            Browser.Unknown => throw new InvalidOperationException(string.Format(Resources.ManifestSerializerFactory_BrowserUnknown, browser)),
            _ => throw new ArgumentOutOfRangeException( nameof( browser ), browser, null ),
        };
    }
}
