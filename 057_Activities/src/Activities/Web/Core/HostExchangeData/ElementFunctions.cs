using Newtonsoft.Json;

namespace Activities.Web.Core.HostExchangeData;

// ------------------------ Element Functions (the ones ChromiumElement/ChromiumCoreElement send beyond click, highlight, getText) -------------------------

/// <summary>
/// A request about one element: the element id a search returned and the frame it lives in.
/// </summary>
internal abstract class ElementBaseFunction : AbstractFunction
{
    [JsonProperty(PropertyName = "frameId")]
    public long FrameId { get; set; }

    [JsonProperty(PropertyName = "elementId")]
    public long ElementId { get; set; }

    protected ElementBaseFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

internal class ElementGetPropertyFunction : ElementBaseFunction
{
    public override string Function => "element_getProperty";

    [JsonProperty(PropertyName = "propertyName")]
    public string PropertyName { get; set; }

    public ElementGetPropertyFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

internal class ElementSendKeysFunction : ElementBaseFunction
{
    public override string Function => "element_sendKeys";

    [JsonProperty(PropertyName = "text")]
    public string Text { get; set; }

    public ElementSendKeysFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

internal class ElementSelectOptionFunction : ElementBaseFunction
{
    public override string Function => "element_selectOption";

    public ElementSelectOptionFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

internal class ElementGetChildElementsFunction : ElementBaseFunction
{
    public override string Function => "element_getChildElements";

    public ElementGetChildElementsFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

internal class ElementAllFunction : ElementBaseFunction
{
    public override string Function => "element_all";

    public ElementAllFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

/// <summary>
/// The element's rectangle on the screen (reply: left, top, width, height).
/// </summary>
internal class ElementGetScreenPosition : ElementBaseFunction
{
    public override string Function => "element_getScreenPosition";

    public ElementGetScreenPosition(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

/// <summary>
/// Runs a function of the element on it (ElementMemberCall: "element => element.classList").
/// </summary>
internal class ElementCustomFunction : ElementBaseFunction
{
    public override string Function => "element_custom";

    [JsonProperty(PropertyName = "elementFunction")]
    public string ElementFunction { get; set; }

    public ElementCustomFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}
