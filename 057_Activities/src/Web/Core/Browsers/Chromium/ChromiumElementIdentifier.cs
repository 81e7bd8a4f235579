using System.Runtime.Serialization;
using VALVINOR.Serialization;

namespace Web.Core.Browsers.Chromium;

/// <summary>
/// Represents an identifier for creating a <see cref="ChromiumElement"/> object based on serialized data.
/// </summary>
[DataContract]
public sealed class ChromiumElementIdentifier : ISerializableIdentifier<ChromiumElement>
{
    /// <summary>
    /// Stores the browser's own identifier, so restoring an element also restores its browser
    /// first.
    /// </summary>
    [DataMember(Name = "BrowserIdentifier")]
    private readonly ISerializableIdentifier<ChromiumBrowser> _browserIdentifier;
    [DataMember(Name = "TabId")]
    private readonly int _tabId;
    [DataMember(Name = "ElementId")]
    private readonly long _elementId;
    [DataMember(Name = "FrameId")]
    private readonly long _frameId;

    /// <summary>
    /// No argument checks; a null browser identifier surfaces only when ToObject is called.
    /// </summary>
    public ChromiumElementIdentifier(ISerializableIdentifier<ChromiumBrowser> browserIdentifier, int tabId, long elementId, long frameId)
    {
        _browserIdentifier = browserIdentifier;
        _tabId = tabId;
        _elementId = elementId;
        _frameId = frameId;
    }

    /// <summary>
    /// Converts this identifier to the corresponding <see cref="ChromiumElement"/>.
    /// </summary>
    /// <returns><see cref="ChromiumElement"/> corresponding to this identifier.</returns>
    public ChromiumElement ToObject() => new ChromiumElement(_browserIdentifier.ToObject(), _tabId, _elementId, _frameId);
    object ISerializableIdentifier.ToObject() => ToObject();
}
