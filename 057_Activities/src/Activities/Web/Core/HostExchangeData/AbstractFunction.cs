/*
 * Defines the JSON command objects sent to the browser-side host. Each subclass fixes a command
 * name under "function" and adds its own parameters as named JSON properties. A command is built
 * with a pipe name and an optional tab id and timeout, then filled through property setters and
 * turned into a string with ToJsonString, which is what JsonRpcElementSelector passes to the host.
 * Newtonsoft serializes every public property, so PipeName and TimeoutMs are written too, under
 * their C# names, beside the explicitly named ones. Clone lets one prepared command be reused for
 * another pipe.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace Activities.Web.Core.HostExchangeData;

/// <summary>
/// Base of every command: subclasses only override Function and add properties, so the shared
/// fields and the serialization live here.
/// </summary>
internal abstract class AbstractFunction
{
    /// <summary>
    /// tabId and timeoutMs default to 0, and TimeoutMs can be set only here.
    /// </summary>
    public AbstractFunction(string pipeName, int tabId = 0, int timeoutMs = 0)
    {
        PipeName = pipeName;
        TabId = tabId;
        TimeoutMs = timeoutMs;
    }

    /// <summary>
    /// Written as "function"; its value is the command name the host receives, for example "ping"
    /// for PingFunction.
    /// </summary>
    [JsonProperty("function")]
    public abstract string Function { get; }

    [JsonProperty("tabId")]
    public int TabId { get; set; }
    /// <summary>
    /// It has no JsonProperty attribute but is still serialized, as "PipeName".
    /// </summary>
    public string PipeName { get; set; }
    /// <summary>
    /// Get-only but still serialized as "TimeoutMs", for example 1000 for the start command that
    /// JsonRpcElementSelector sends.
    /// </summary>
    public int TimeoutMs { get; }

    public string ToJsonString()
    {
        // Serializes the runtime subclass, so its extra properties and its Function value are
        // included.
        return JsonConvert.SerializeObject(this);
    }

    public AbstractFunction Clone(string newPipename)
    {
        // Shallow copy: every property value, TabId and TimeoutMs included, carries over and only
        // PipeName is replaced, leaving the original unchanged.
        var clone = (AbstractFunction)MemberwiseClone();
        clone.PipeName = newPipename;
        return clone;
    }
}

// ------------------------ Common Functions -------------------------

internal class PingFunction : AbstractFunction
{
    /// <summary>
    /// Commands without extra properties, like this one, serialize only the base fields.
    /// </summary>
    public override string Function => "ping";

    public PingFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

internal class CheckVersionFunction : AbstractFunction
{
    public override string Function => "checkVersion";

    public CheckVersionFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

/// <summary>
/// Opens event catching on the host; JsonRpcElementSelector sends it once per pipe before polling.
/// </summary>
internal class StartEventCatcherFunction : AbstractFunction
{
    //Converts to string and back to bool for backward compatibility with old extension

    public override string Function => "startEventCatcher";

    /// <summary>
    /// Not serialized itself; its value goes out through CalledFromRecorderText.
    /// </summary>
    [JsonIgnore]
    public bool CalledFromRecorder { get; set; }

    [JsonProperty(PropertyName = "calledFromRecorder")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string CalledFromRecorderText
    {
        // bool.ToString gives "True" or "False", so true is sent as "calledFromRecorder":"True"
        // rather than as a JSON boolean.
        get => CalledFromRecorder.ToString();
        // bool.Parse accepts "true" or "false" in any case but throws on null or on other text
        // such as "1".
        set => CalledFromRecorder = bool.Parse(value);
    }

    public StartEventCatcherFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

/// <summary>
/// Mirrors StartEventCatcherFunction with the same string-encoded calledFromRecorder flag;
/// JsonRpcElementSelector sends it from its finally block.
/// </summary>
internal class StopEventCatcherFunction : AbstractFunction
{
    //Converts to string and back to bool for backward compatibility with old extension

    public override string Function => "stopEventCatcher";

    [JsonIgnore]
    public bool CalledFromRecorder { get; set; }

    [JsonProperty(PropertyName = "calledFromRecorder")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string CalledFromRecorderText
    {
        get => CalledFromRecorder.ToString();
        set => CalledFromRecorder = bool.Parse(value);
    }

    public StopEventCatcherFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

internal class CheckForEventFunction : AbstractFunction
{
    public override string Function => "checkForEvent";

    /// <summary>
    /// Unlike calledFromRecorder, this goes out as a plain JSON boolean; JsonRpcElementSelector
    /// copies the shared left-Ctrl flag into it on every poll.
    /// </summary>
    [JsonProperty(PropertyName = "lCtrlPressed")]
    public bool LCtrlPressed { get; set; }

    public CheckForEventFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

internal class CreateWindowFunction : AbstractFunction
{
    public override string Function => "createWindow";

    public CreateWindowFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

internal class GetActiveInfoFunction : AbstractFunction
{
    public override string Function => "getActiveInfo";

    public GetActiveInfoFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

internal class GetUrlFunction : AbstractFunction
{
    public override string Function => "getURL";

    public GetUrlFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

internal class NavigateFunction : AbstractFunction
{
    /// <summary>
    /// Null by default, in which case "url" is written as null.
    /// </summary>
    [JsonProperty(PropertyName = "url")]
    public string Url { get; set; }

    public override string Function => "navigate";

    public NavigateFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

internal class CheckUrlFunction : AbstractFunction
{
    public override string Function => "checkUrl";

    public CheckUrlFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

internal class GoBackFunction : AbstractFunction
{
    public override string Function => "goBack";

    public GoBackFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

internal class GoForwardFunction : AbstractFunction
{
    public override string Function => "goForward";

    public GoForwardFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

internal class RefreshPageFunction : AbstractFunction
{
    public override string Function => "refreshPage";

    public RefreshPageFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

/// <summary>
/// Targets one frame by FrameId, which stays 0 unless it is set.
/// </summary>
internal class WaitLoadFunction : AbstractFunction
{
    [JsonProperty(PropertyName = "frameId")]
    public long FrameId { get; set; }

    public override string Function => "waitLoad";

    public WaitLoadFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

internal class WaitAllFramesFunction : AbstractFunction
{
    /// <summary>
    /// Serialized as "timeout_ms", separate from the base TimeoutMs, so a command can carry both
    /// values.
    /// </summary>
    [JsonProperty(PropertyName = "timeout_ms")]
    public int WaitTimeout { get; set; }

    public override string Function => "waitAllFrames";

    public WaitAllFramesFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

internal class CloseFunction : AbstractFunction
{
    public override string Function => "close";

    public CloseFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

internal class ExecuteJsCodeFunction : AbstractFunction
{
    /// <summary>
    /// Frame ids are longs here and in the other frame-aware commands, while TabId is an int.
    /// </summary>
    [JsonProperty(PropertyName = "frameId")]
    public long FrameId { get; set; }

    /// <summary>
    /// Sent as "code"; it is null when unset, which the host receives as a JSON null.
    /// </summary>
    [JsonProperty(PropertyName = "code")]
    public string JsCode { get; set; }

    public override string Function => "executeJSCode";

    public ExecuteJsCodeFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

internal class GetHtmlFunction : AbstractFunction
{
    [JsonProperty(PropertyName = "frameId")]
    public long FrameId { get; set; }

    public override string Function => "getHTML";

    public GetHtmlFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

internal sealed class GetFramesHtmlFunction : AbstractFunction
{
    [JsonProperty(PropertyName = "frameId")]
    public long FrameId { get; set; }

    public override string Function => "getFramesHtml";

    public GetFramesHtmlFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

internal class FindElementFunction : AbstractFunction
{
    /// <summary>
    /// Path and SearchBy are plain strings, so the caller chooses their format; SearchTimeout goes
    /// out as "timeout_ms".
    /// </summary>
    [JsonProperty(PropertyName = "path")]
    public string Path { get; set; }

    [JsonProperty(PropertyName = "searchBy")]
    public string SearchBy { get; set; }

    [JsonProperty(PropertyName = "timeout_ms")]
    public int SearchTimeout { get; set; }

    public override string Function => "findElement";

    public FindElementFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

/// <summary>
/// Same parameters and JSON names as FindElementFunction; only the command name differs.
/// </summary>
internal class FindElementsFunction : AbstractFunction
{
    [JsonProperty(PropertyName = "path")]
    public string Path { get; set; }

    [JsonProperty(PropertyName = "searchBy")]
    public string SearchBy { get; set; }

    [JsonProperty(PropertyName = "timeout_ms")]
    public int SearchTimeout { get; set; }

    public override string Function => "findElements";

    public FindElementsFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

/// <summary>
/// Sends the header text as "tabHeader"; the base TabId is written too and is 0 unless set.
/// </summary>
internal class GetTabIdByTabHeaderFunction : AbstractFunction
{
    [JsonProperty(PropertyName = "tabHeader")]
    public string TabHeader { get; set; }

    public override string Function => "getTabIdByTabHeader";

    public GetTabIdByTabHeaderFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

internal class CreateTabFunction : AbstractFunction
{
    /// <summary>
    /// Command names are not uniform: tab operations use a "tab_" prefix and element operations an
    /// "element_" prefix, so each string must match the host exactly.
    /// </summary>
    public override string Function => "tab_createTab";

    public CreateTabFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

internal sealed class GetTabIdByTabUrlFunction : AbstractFunction
{
    [JsonProperty(PropertyName = "tabUrl")]
    public string TabUrl { get; set; }

    /// <summary>
    /// Sent as a JSON boolean and false unless set.
    /// </summary>
    [JsonProperty(PropertyName = "exactMatch")]
    public bool ExactMatch { get; set; }

    public override string Function => "getTabIdByTabUrl";

    public GetTabIdByTabUrlFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

internal class TabGetActiveTabsFunction : AbstractFunction
{
    public override string Function => "tab_getActiveTabs";

    public TabGetActiveTabsFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

internal class ElementClickFunction : AbstractFunction
{
    public override string Function => "element_click";

    [JsonProperty(PropertyName = "frameId")]
    public long FrameId { get; set; }

    /// <summary>
    /// Element commands send both frameId and elementId, each as a long.
    /// </summary>
    [JsonProperty(PropertyName = "elementId")]
    public long ElementId { get; set; }

    public ElementClickFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

internal class ElementHighlightFunction : AbstractFunction
{
    public override string Function => "element_highlight";

    [JsonProperty(PropertyName = "frameId")]
    public long FrameId { get; set; }

    [JsonProperty(PropertyName = "elementId")]
    public long ElementId { get; set; }

    /// <summary>
    /// Sent as "duration_ms", an int independent of the base TimeoutMs.
    /// </summary>
    [JsonProperty(PropertyName = "duration_ms")]
    public int DurationMs { get; set; }

    public ElementHighlightFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}

/// <summary>
/// Takes the same frame and element ids as the click and highlight commands.
/// </summary>
internal class ElementGetTextFunction : AbstractFunction
{
    public override string Function => "element_getText";

    [JsonProperty(PropertyName = "frameId")]
    public long FrameId { get; set; }

    [JsonProperty(PropertyName = "elementId")]
    public long ElementId { get; set; }

    public ElementGetTextFunction(string pipeName, int tabId = 0, int timeoutMs = 0) : base(pipeName, tabId, timeoutMs)
    {
    }
}
