/*
 * Drives one element in a browser tab by sending requests through ChromiumMessagingClient over the
 * browser's current named pipe. Each operation runs the same sequence: wait for the pipe to answer
 * a ping, build a function object that carries the tab, frame and element ids, send it, and read
 * the "message" part of the reply. A reply from inside a frame arrives wrapped in an object with a
 * "frameId" key, and its "response" member holds the real answer, so each method unwraps that
 * first. Action methods treat the "complete" string as success and otherwise throw with the frame
 * id. Child lookups build new elements that share this browser, tab and frame.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Activities.Web.Core.HostExchangeData;
using VALVINOR.Serialization;
using Newtonsoft.Json.Linq;

namespace Web.Core.Browsers.Chromium;

/// <summary>
/// UI Automation element for Chromium based browsers.
/// </summary>
public sealed class ChromiumElement : WebElement, IIdentifiable<ChromiumElement>
{
    /// <summary>
    /// CurrentPipeName is read from the browser on every call, so a pipe change on the browser
    /// applies to later calls.
    /// </summary>
    private ChromiumBrowser _browser;
    private int _tabId;
    /// <summary>
    /// These are the ids the extension uses to locate the element. A frame id of 0 is the
    /// constructor default.
    /// </summary>
    private long _elementId;
    private long _frameId;

    /// <summary>
    /// Browser name.
    /// </summary>
    public string BrowserName => _browser.BrowserName;

    public ChromiumElement(
        ChromiumBrowser browser,
        int tabId,
        long elementId,
        long frameId = 0)
    {
        _browser = browser;
        _tabId = tabId;
        _elementId = elementId;
        _frameId = frameId;
    }

    /// <summary>
    /// The timeout bounds the connection wait and the request. It is then passed to WaitLoad, so
    /// any page load started by the click is waited for before returning.
    /// </summary>
    public override void Click(int timeout = 15000, CancellationToken ct = default)
    {
        // If the pipe never answers, the wait simply returns when the token expires. The send
        // below then fails when it tries to connect.
        using (var cts = new CancellationTokenSource(timeout))
        {
            ChromiumMessagingClient.WaitForConnection(_browser.CurrentPipeName, cts.Token);
        }

        var func = new ElementClickFunction(_browser.CurrentPipeName, _tabId, timeout)
        {
            FrameId = _frameId,
            ElementId = _elementId
        };

        var response = ChromiumMessagingClient.SendWithResponse(func)["message"];

        // For a frame reply such as {"frameId": 3, "response": "complete"} the answer is
        // "complete". For a top-level reply, the message itself is the string.
        var answer = response.HasValues && response.ToObject<JObject>().ContainsKey("frameId")
            ? response["response"].ToString()
            : response.ToString();
        if (answer == ChromiumMessagingClient.CompleteMessage)
        {
            _browser.WaitLoad(ct, timeout);
            return;
        }

        // Any answer other than complete becomes the exception text, prefixed with the frame id,
        // for example "Frame 0: element not found".
        throw new Exception($"Frame {_frameId}: {answer}");
    }

    public override void DoubleClick(int timeout = 15000, CancellationToken ct = default)
    {
        throw new NotImplementedException("This function is not implemented.");
    }

    /// <summary>
    /// Uses a fixed 15-second connection wait and the client's default request timeout. duration_ms
    /// is only sent to the extension as DurationMs.
    /// </summary>
    public override void Highlight(int duration_ms)
    {
        using (var cts = new CancellationTokenSource(15000))
        {
            ChromiumMessagingClient.WaitForConnection(_browser.CurrentPipeName, cts.Token);
        }
        
        var func = new ElementHighlightFunction(_browser.CurrentPipeName, _tabId, ChromiumMessagingClient.DefaultTimeout)
        {
            ElementId = _elementId,
            FrameId = _frameId,
            DurationMs = duration_ms
        };
        
        var response = ChromiumMessagingClient.SendWithResponse(func)["message"];
        var answer = response.HasValues && response.ToObject<JObject>().ContainsKey("frameId")
            ? response["response"].ToString()
            : response.ToString();
        if (answer != ChromiumMessagingClient.CompleteMessage)
            throw new Exception($"Frame {_frameId}: {answer}");
    }

    /// <summary>
    /// Success means the answer is a JSON object with values, not the complete string. The text is
    /// read from its "text" key, and a plain string answer is thrown as an error.
    /// </summary>
    public override string GetText()
    {
        using (var cts = new CancellationTokenSource(15000))
        {
            ChromiumMessagingClient.WaitForConnection(_browser.CurrentPipeName, cts.Token);
        }

        var func = new ElementGetTextFunction(_browser.CurrentPipeName, _tabId, ChromiumMessagingClient.DefaultTimeout)
        {
            ElementId = _elementId,
            FrameId = _frameId
        };
        
        var response = ChromiumMessagingClient.SendWithResponse(func)["message"];
        var answer = response.HasValues && response.ToObject<JObject>().ContainsKey("frameId")
            ? response["response"]
            : response;
        
        if (answer.HasValues)
        {
            return answer["text"].ToString();
        }
        
        throw new Exception($"Frame {_frameId}: {answer}");
    }

    /// <summary>
    /// This method has no error branch. When the answer object lacks a "property" key, the result
    /// is null.
    /// </summary>
    public override string GetProperty(string propertyName)
    {
        using (var cts = new CancellationTokenSource(15000))
        {
            ChromiumMessagingClient.WaitForConnection(_browser.CurrentPipeName, cts.Token);
        }
        
        var func = new ElementGetPropertyFunction(_browser.CurrentPipeName, _tabId, ChromiumMessagingClient.DefaultTimeout)
        {
            ElementId = _elementId,
            FrameId = _frameId,
            PropertyName = propertyName
        };

        var response = ChromiumMessagingClient.SendWithResponse(func)["message"];
        var answer = response.HasValues && response.ToObject<JObject>().ContainsKey("frameId")
            ? response["response"]
            : response;

        return answer["property"]?.ToString();
    }

    [SuppressMessage("Major Code Smell", "S6966:Awaitable method should be used", Justification = "false alarm")]
    public override void SendKeys(string text)
    {
        using (var cts = new CancellationTokenSource(15000))
        {
            ChromiumMessagingClient.WaitForConnection(_browser.CurrentPipeName, cts.Token);
        }
        
        var func = new ElementSendKeysFunction(_browser.CurrentPipeName, _tabId, ChromiumMessagingClient.DefaultTimeout)
        {
            ElementId = _elementId,
            FrameId = _frameId,
            Text = text
        };

        var response = ChromiumMessagingClient.SendWithResponse(func)["message"];

        var answer = response.HasValues && response.ToObject<JObject>().ContainsKey("frameId")
            ? response["response"].ToString()
            : response.ToString();
        if (answer != ChromiumMessagingClient.CompleteMessage)
            throw new Exception($"Frame {_frameId}: {answer}");
    }

    /// <summary>
    /// Takes no option argument: the request names only the element, and completion is checked the
    /// same way as in the other actions.
    /// </summary>
    public override void SelectOption()
    {
        using (var cts = new CancellationTokenSource(15000))
        {
            ChromiumMessagingClient.WaitForConnection(_browser.CurrentPipeName, cts.Token);
        }
        
        var func = new ElementSelectOptionFunction(_browser.CurrentPipeName, _tabId, ChromiumMessagingClient.DefaultTimeout)
        {
            ElementId = _elementId,
            FrameId = _frameId
        };

        var response = ChromiumMessagingClient.SendWithResponse(func)["message"];

        var answer = response.HasValues && response.ToObject<JObject>().ContainsKey("frameId")
            ? response["response"].ToString()
            : response.ToString();
        if (answer != ChromiumMessagingClient.CompleteMessage)
            throw new Exception($"Frame {_frameId}: {answer}");
    }

    /// <summary>
    /// The answer is an object keyed "0", "1" and so on, with child element ids as values. For
    /// example, {"0": "17", "1": "42"} yields elements 17 and 42 in the same tab and frame. A plain
    /// "-1" answer returns null rather than an empty list, and any other plain answer throws.
    /// </summary>
    public override List<WebElement> GetChildElements()
    {
        List<WebElement> elements = new List<WebElement>();
        
        using (var cts = new CancellationTokenSource(15000))
        {
            ChromiumMessagingClient.WaitForConnection(_browser.CurrentPipeName, cts.Token);
        }
        
        var func = new ElementGetChildElementsFunction(_browser.CurrentPipeName, _tabId, ChromiumMessagingClient.DefaultTimeout)
        {
            ElementId = _elementId,
            FrameId = _frameId
        };
        
        var response = ChromiumMessagingClient.SendWithResponse(func)["message"];

        var answer = response.HasValues && response.ToObject<JObject>().ContainsKey("frameId")
            ? response["response"]
            : response;

        if (answer.HasValues)
        {
            // Keys are looked up as consecutive index strings from 0 to Count-1, so the reply must
            // number its entries without gaps.
            for (int id = 0; id < answer.Count(); id++)
            {
                long childID = long.Parse(answer[id.ToString()].ToString());
                elements.Add(new ChromiumElement(_browser, _tabId, childID, _frameId));
            }
        }
        else if (answer.ToString() == "-1")
        {
            return null;
        }
        else
            throw new Exception($"Frame {_frameId}: {answer}");

        return elements;
    }

    /// <summary>
    /// Same reply handling as GetChildElements with a different request. The returned ids become
    /// elements of this tab and frame, and "-1" again gives null.
    /// </summary>
    public override List<WebElement> All()
    {
        List<WebElement> elements = new List<WebElement>();
        
        using (var cts = new CancellationTokenSource(15000))
        {
            ChromiumMessagingClient.WaitForConnection(_browser.CurrentPipeName, cts.Token);
        }
        
        var func = new ElementAllFunction(_browser.CurrentPipeName, _tabId, ChromiumMessagingClient.DefaultTimeout)
        {
            ElementId = _elementId,
            FrameId = _frameId
        };
        
        var response = ChromiumMessagingClient.SendWithResponse(func)["message"];

        var answer = response.HasValues && response.ToObject<JObject>().ContainsKey("frameId")
            ? response["response"]
            : response;

        if (answer.HasValues)
        {
            for (var id = 0; id < answer.Count(); id++)
            {
                long childID = long.Parse(answer[id.ToString()].ToString());
                elements.Add(new ChromiumElement(_browser, _tabId, childID, _frameId));
            }
        }
        else if (answer.ToString()=="-1")
                {
            return null;
        }
        else
            throw new Exception($"Frame {_frameId}: {answer}");

        return elements;
    }

    /// <summary>
    /// timeout_ms limits only the connection wait. The request itself uses the client's default
    /// timeout, and missing coordinate keys fall back to the Value&lt;int&gt; default.
    /// </summary>
    public override Rectangle GetAbsolutePosition(int timeout_ms)
    {
        using (var cts = new CancellationTokenSource(timeout_ms))
        {
            ChromiumMessagingClient.WaitForConnection(_browser.CurrentPipeName, cts.Token);
        }
        
        var func = new ElementGetScreenPosition(_browser.CurrentPipeName, _tabId, ChromiumMessagingClient.DefaultTimeout)
        {
            FrameId = _frameId,
            ElementId = _elementId
        };

        var result = ChromiumMessagingClient.SendWithResponse(func);
        var response = result["message"];
        var answer = response.HasValues && response.ToObject<JObject>().ContainsKey("frameId")
            ? response["response"]
            : response;

        // Expects "left", "top", "width" and "height" in the answer, whether or not the reply
        // carries a frame wrapper.
        return new Rectangle(
            answer.Value<int>("left"),
            answer.Value<int>("top"),
            answer.Value<int>("width"),
            answer.Value<int>("height"));
    }

    /// <summary>
    /// The reply is not unwrapped by frame here, and no answer is compared with complete. An empty
    /// reply, a reply with no "message", or a message object without "response" all yield an empty
    /// string.
    /// </summary>
    public override string MemberCall(string customFunction)
    {
        using (var cts = new CancellationTokenSource(15000))
        {
            ChromiumMessagingClient.WaitForConnection(_browser.CurrentPipeName, cts.Token);
        }

        var func = new ElementCustomFunction(_browser.CurrentPipeName, _tabId, ChromiumMessagingClient.DefaultTimeout)
        {
            FrameId = _frameId,
            ElementId = _elementId,
            ElementFunction = customFunction
        };

        var result = ChromiumMessagingClient.SendWithResponse(func);
        if (!result.HasValues || !result.ContainsKey("message"))
        {
            return string.Empty;
        }

        // The message is converted to an object, and its "response" value is returned as text.
        var data = result["message"].ToObject<JObject>();
        if (data.HasValues && data.ContainsKey("response"))
        {
            return data["response"].ToString();
        }

        return string.Empty;
    }

    /// <summary>
    /// Gets the identifier of this element.
    /// It can be serialized by DataContractSerializer and a new object can later be created using that identifier.
    /// </summary>
    public ISerializableIdentifier<ChromiumElement> GetIdentifier() => new ChromiumElementIdentifier(
        _browser.GetIdentifier(), _tabId, _elementId, _frameId);
    /// <summary>
    /// Both identifier forms call the browser's own GetIdentifier, so they throw wherever that
    /// does, as for FirefoxBrowser.
    /// </summary>
    ISerializableIdentifier IIdentifiable.GetIdentifier() => GetIdentifier();
}
