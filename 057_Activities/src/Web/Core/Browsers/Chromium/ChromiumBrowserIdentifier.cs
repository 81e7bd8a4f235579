/*
 * Serializable base for identifiers that rebuild a ChromiumBrowser from a tab id and a pipe name.
 * The KnownType attributes let DataContractSerializer restore the Chrome and Yandex subclasses
 * wherever the abstract type is declared.
 */
using System.Runtime.Serialization;
using VALVINOR.Serialization;

namespace Web.Core.Browsers.Chromium;

[DataContract]
[KnownType(typeof(ChromeBrowserIdentifier))]
[KnownType(typeof(YandexBrowserIdentifier))]
public abstract class ChromiumBrowserIdentifier : ISerializableIdentifier<ChromiumBrowser>
{
    [DataMember(Name = nameof(TabId))]
    protected int TabId { get; private set; }
    [DataMember(Name = nameof(PipeName))]
    protected string PipeName { get; private set; }

    protected ChromiumBrowserIdentifier(int tabId, string pipeName)
    {
        // A null pipe name is rejected here, so every constructed subclass carries one.
        ArgumentNullException.ThrowIfNull(pipeName);
        
        TabId = tabId;
        PipeName = pipeName;
    }

    /// <inheritdoc />
    public abstract ChromiumBrowser ToObject();
    object ISerializableIdentifier.ToObject() => ToObject();
}
