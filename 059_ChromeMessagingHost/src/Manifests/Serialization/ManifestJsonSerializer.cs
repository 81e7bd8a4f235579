/*
 * Writes a host manifest as JSON to a stream the caller supplies. A subclass builds the Manifest
 * object, which is serialized with Newtonsoft.Json and parsed back into a JObject. Every top-level
 * property whose name the subclass lists is then removed, and the remaining tree is written out.
 * Subclasses control only two things: which object is built and which property names are dropped.
 */
using System.Collections.Immutable;

using ChromeMessagingHost.NativeMessagingCore;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ChromeMessagingHost.Manifests.Serialization;

/// <summary>
/// Абстрактный класс для сырелизации описательного объекта (JSON-файла) Host'а
/// </summary>
internal abstract class ManifestJsonSerializer : IManifestSerializer
{
    #region Protected Properties
    /// <summary>
    /// Для переопеределния в унаследованных классах 
    /// </summary>
    protected abstract ImmutableArray<string> JsonPropertiesToIgnore { get; }
    #endregion Protected Properties

    #region Protected Methods
    /// <summary>
    /// Возвращает класс
    /// </summary>
    protected abstract Manifest CreateManifest( string hostName,
                                                string nativeHostFilePath,
                                                string description,
                                                IEnumerable<string> allowedOrigins );
    #endregion Protected Methods
    #region Public Methods
    public void WriteManifest( Stream stream, string hostName,
                                            string nativeHostFilePath,
                                            string description,
                                            IEnumerable<string> allowedOrigins )
    {
        // The serialize-then-parse round trip turns the manifest into an editable tree, so
        // properties can be removed by name before anything is written.
        JObject json = JObject.Parse( JsonConvert.SerializeObject( CreateManifest(  hostName, nativeHostFilePath,
                                                                                    description, allowedOrigins ) ) );
        foreach ( string propertyName in JsonPropertiesToIgnore )
        {
            // If the JSON has no property of that name, Property returns null and nothing is
            // removed.
            json.Property( propertyName )?.Remove();
        }

        // leaveOpen keeps the caller's stream usable after both writers are disposed; disposing
        // them at the end of the block flushes the JSON into it. The null encoding and -1 buffer
        // size pick the StreamWriter defaults.
        using ( StreamWriter streamWriter = new( stream, null, -1, leaveOpen: true ) )
        using ( JsonTextWriter jsonWriter = new( streamWriter ) )
        {
            json.WriteTo( jsonWriter );
        }
    }
    #endregion Public Methods
}
