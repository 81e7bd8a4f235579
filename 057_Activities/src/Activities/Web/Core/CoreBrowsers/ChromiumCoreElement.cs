/*
 * Wraps one element of a page in a Chromium tab, addressed by tab, frame and element ids, and acts
 * on it by sending JSON requests through a host message service and reading the JSON replies. Each
 * public override blocks on a private async method. That method builds a HostExchangeData request
 * carrying the service instance id, tab, element and frame, sends it, and inspects the "message"
 * and "response" parts of the reply. A "complete" response means success, and any other string
 * becomes a CoreBrowserException tagged with the frame id. Child lookups return new instances that
 * share this browser, tab and frame.
 */
using VALVINOR.Extensions;
using CodeContractor.JsonServices;
using ObsaNex.Helpers.Pipes.Services;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using Web.Core;
using static Activities.Web.Core.HostExchangeData.ElementBaseFunction;

namespace Activities.Web.Core.CoreBrowsers
{

    /// <summary>
    /// Holds only ids and a browser reference, so each action is a fresh round trip to the host
    /// rather than a read of cached element state.
    /// </summary>
    public sealed class ChromiumCoreElement : WebElement
    {
        /// <summary>
        /// Used for BrowserName, for waiting on page load after a successful click, and handed to
        /// every child element created by AllAsync and GetChildElementsAsync.
        /// </summary>
        private readonly CoreBrowser _browser;
        /// <summary>
        /// A value of 0 makes HighlightAsync ask the host for the active tab first; the other
        /// methods send it unchanged.
        /// </summary>
        private readonly int _tabId;
        private readonly long _elementId;
        /// <summary>
        /// Defaults to 0; child elements inherit this value, so they stay in the same frame as
        /// their parent.
        /// </summary>
        private readonly long _frameId;

        public string BrowserName => _browser.BrowserName;

        /// <summary>
        /// Resolved from the Splat locator as each instance is constructed, so the service must be
        /// registered before any element is created.
        /// </summary>
        private readonly IWebHostMessageService _webHostMessageService = Splat.Locator.Current.GetRequiredService<IWebHostMessageService>();

        public ChromiumCoreElement(CoreBrowser browser, int tabId, long elementId, long frameId = 0)
        {
            _browser = browser;
            _tabId = tabId;
            _elementId = elementId;
            _frameId = frameId;
        }

        public override void Click(int timeout_ms = 10000, CancellationToken ct = default)
        {
            // Blocks the caller until the click reply arrives and, on success, until the browser's
            // load wait ends.
            TaskExtensions.TaskRunSync(ClickAsync(timeout_ms, ct));
        }

        public override void DoubleClick(int timeout_ms = 10000, CancellationToken ct = default)
        {
            throw new NotImplementedException();
        }

        public override void Highlight(int duration_ms)
        {
            TaskExtensions.TaskRunSync(this.HighlightAsync(duration_ms));
        }

        public override string GetText()
        {
            // Either returns the text or throws; GetTextAsync never returns null.
            return TaskExtensions.GetTaskResultSync(this.GetTextAsync());
        }

        public override string GetProperty(string propertyName)
        {
            // May return null when the reply lacks a frameId or a string property.
            return TaskExtensions.GetTaskResultSync(this.GetPropertyAsync(propertyName));
        }

        public override void SendKeys(string text)
        {
            TaskExtensions.TaskRunSync(SendKeysAsync(text));
        }

        public override void SelectOption()
        {
            TaskExtensions.TaskRunSync(SelectOptionAsync());
        }

        public override List<WebElement> GetChildElements()
        {
            return TaskExtensions.GetTaskResultSync(this.GetChildElementsAsync());
        }

        public override List<WebElement> All()
        {
            return TaskExtensions.GetTaskResultSync(this.AllAsync());
        }

        public override System.Drawing.Rectangle GetAbsolutePosition(int timeout_ms)
        {
            return TaskExtensions.GetTaskResultSync(this.GetAbsolutePositionAsync(timeout_ms));
        }

        public override string MemberCall(string customFunction)
        {
            // Returns an empty string, not null, when the host sends no usable response.
            return TaskExtensions.GetTaskResultSync(this.MemberCallAsync(customFunction));
        }

        /// <summary>
        /// Sends the caller's function text as is and returns the response as text, whatever its
        /// JSON kind; a null reply, a missing message or a missing response all give an empty
        /// string.
        /// </summary>
        private async Task<string> MemberCallAsync(string customFunction)
        {
            using var defaultCancel = this.CreateDefaultCancellationTokenSource();

            var elementEvent = new HostExchangeData.ElementCustomFunction(this._webHostMessageService.GetInstanceId(), _tabId)
            {
                ElementId = this._elementId,
                FrameId = this._frameId,
                ElementFunction = customFunction
            };

            var result = await _webHostMessageService.SendMessageAndWaitAsync(elementEvent.ToJsonString(), defaultCancel.Token);
            if (result is null || result["message"] == null) return string.Empty;
            var response = result["message"]?["response"];
            return response != null ? response.ToString() : string.Empty;

        }






        /// <summary>
        /// Uses the caller's timeout for the token instead of the 15 second default; each
        /// coordinate is truncated by the int cast, so a left of 10.7 gives X = 10.
        /// </summary>
        private async Task<Rectangle> GetAbsolutePositionAsync(int timeoutMilliseconds)
        {
            using var defaultCancel = new CancellationTokenSource(timeoutMilliseconds);

            var elementEvent = new HostExchangeData.ElementGetScreenPosition(this._webHostMessageService.GetInstanceId(), _tabId)
            {
                ElementId = this._elementId,
                FrameId = this._frameId,
            };

            var result = await _webHostMessageService.SendMessageAndWaitAsync(elementEvent.ToJsonString(), defaultCancel.Token);
            return new Rectangle()
            {
                X = (int)result["message"]["response"]["left"].GetDouble(),
                Y = (int)result["message"]["response"]["top"].GetDouble(),
                Width = (int)result["message"]["response"]["width"].GetDouble(),
                Height = (int)result["message"]["response"]["height"].GetDouble(),
            };
        }


        /// <summary>
        /// Unlike the other calls, this one takes the raw reply string and parses it with
        /// System.Text.Json, so that the array of ids can be walked.
        /// </summary>
        private async Task<List<WebElement>> AllAsync()
        {
            var childrens = new List<WebElement>();
            using var defaultCancel = this.CreateDefaultCancellationTokenSource();

            var elementEvent = new HostExchangeData.ElementAllFunction(this._webHostMessageService.GetInstanceId(), _tabId)
            {
                ElementId = this._elementId,
                FrameId = this._frameId
            };

            string sourceJson = await _webHostMessageService.SendMessageAndWaitSourceAsync(elementEvent.ToJsonString(), defaultCancel.Token);
            using var jsonDoc = System.Text.Json.JsonDocument.Parse(sourceJson);
            var root = jsonDoc.RootElement;
            var message = root.GetProperty("message");
            var messageResponse = message.GetProperty("response");
            // An array holds 64-bit element ids, each turned into a new element in this frame; for
            // example [5, 9] gives two elements with ids 5 and 9.
            if (messageResponse.ValueKind == System.Text.Json.JsonValueKind.Array)
            {
                var response = message.GetProperty("response");

                foreach (var element in response.EnumerateArray())
                {
                    long elemId = element.GetInt64();
                    childrens.Add(new ChromiumCoreElement(_browser, _tabId, elemId, this._frameId));
                }
            }
            else if (messageResponse.GetString() == "-1")
            {
                return childrens;
            }
            else
            {
                // Any other string response is reported with the whole raw reply for diagnosis.
                throw new CoreBrowserException($"Frame {_frameId}: {sourceJson}");
            }

            return childrens;
        }

        /// <summary>
        /// Parses the reply exactly as AllAsync does; the two methods differ only in the request
        /// type they send.
        /// </summary>
        private async Task<List<WebElement>> GetChildElementsAsync()
        {
            var childrens = new List<WebElement>();
            using var defaultCancel = this.CreateDefaultCancellationTokenSource();

            var elementEvent = new HostExchangeData.ElementGetChildElementsFunction(this._webHostMessageService.GetInstanceId(), _tabId)
            {
                ElementId = this._elementId,
                FrameId = this._frameId
            };


            string sourceJson = await _webHostMessageService.SendMessageAndWaitSourceAsync(elementEvent.ToJsonString(), defaultCancel.Token);

            using var jsonDoc = System.Text.Json.JsonDocument.Parse(sourceJson);
            var root = jsonDoc.RootElement;
            var message = root.GetProperty("message");
            var messageResponse = message.GetProperty("response");
            if (messageResponse.ValueKind == System.Text.Json.JsonValueKind.Array)
            {
                var response = message.GetProperty("response");

                foreach (var element in response.EnumerateArray())
                {
                    long elemId = element.GetInt64();
                    childrens.Add(new ChromiumCoreElement(_browser, _tabId, elemId, this._frameId));
                }
            }
            else if (messageResponse.GetString() == "-1")
            {
                return childrens;
            }
            else
            {
                throw new CoreBrowserException($"Frame {_frameId}: {sourceJson}");
            }

            return childrens;
        }

        private async Task SelectOptionAsync()
        {
            using var defaultCancel = this.CreateDefaultCancellationTokenSource();
            var elementEvent = new HostExchangeData.ElementSelectOptionFunction(this._webHostMessageService.GetInstanceId(), _tabId)
            {
                ElementId = this._elementId,
                FrameId = this._frameId
            };

            var result = await _webHostMessageService.SendMessageAndWaitAsync(elementEvent.ToJsonString(), defaultCancel.Token);
            // Throws only when the reply has a frameId and a string response other than
            // "complete"; any other reply shape returns without error.
            if (result["message"]["frameId"].HasValue && result["message"]["response"].TryGetString( out var message))
            {
                if (message != "complete")
                {
                    throw new CoreBrowserException($"Frame {_frameId}: {message}");
                }
            }
        }

        private async Task<string> GetPropertyAsync(string propertyName)
        {
            using var defaultCancel = this.CreateDefaultCancellationTokenSource();

            var elementEvent = new HostExchangeData.ElementGetPropertyFunction(this._webHostMessageService.GetInstanceId(), _tabId)
            {
                ElementId = this._elementId,
                FrameId = this._frameId,
                PropertyName = propertyName
            };

            var result = await _webHostMessageService.SendMessageAndWaitAsync(elementEvent.ToJsonString(), defaultCancel.Token);

            // Both a frameId in the message and a string at response.property are required;
            // otherwise the result is null.
            if (result["message"]["frameId"].HasValue && result["message"]["response"]["property"].TryGetString( out var property))
            {
                return property;
            }

            return null;
        }

        private async Task HighlightAsync(int duration_ms)
        {
            using var defaultCancel = this.CreateDefaultCancellationTokenSource();

            var tabId = this._tabId;
            // Tab id 0 is resolved to the active tab's id from the reply's top-level "tabId"; if
            // that is missing, 0 is sent on.
            if (this._tabId == 0)
            {
                var activeGetIdEvent = new HostExchangeData.GetActiveInfoFunction(this._webHostMessageService.GetInstanceId(), _tabId);

                var res = await _webHostMessageService.SendMessageAndWaitAsync(activeGetIdEvent.ToJsonString(), defaultCancel.Token);

                if (res["tabId"].TryGetInt32( out var currenetTabId))
                {
                    tabId = currenetTabId;
                }
            }

            var elementEvent = new HostExchangeData.ElementHighlightFunction(this._webHostMessageService.GetInstanceId(), tabId)
            {
                ElementId = this._elementId,
                FrameId = this._frameId,
                DurationMs = duration_ms
            };

            var result = await _webHostMessageService.SendMessageAndWaitAsync(elementEvent.ToJsonString(), defaultCancel.Token);

            // Two reply shapes count as success: a message that is itself "complete", or a message
            // with a frameId and a "complete" response.
            if (result["message"].TryGetString( out var message) && message == "complete")
            {
                return;
            }
            else if (result["message"]["frameId"].HasValue && result["message"]["response"].TryGetString( out var response))
            {
                if (response != "complete")
                {
                    throw new CoreBrowserException($"Frame {_frameId}: {response}");
                }
            }

            return;
        }

        private async Task<string> GetTextAsync()
        {

            var elementEvent = new HostExchangeData.ElementGetTextFunction(this._webHostMessageService.GetInstanceId(), _tabId)
            {
                ElementId = this._elementId,
                FrameId = this._frameId
            };

            // Sent without a cancellation token, so it relies on the service's own handling of
            // waits.
            var result = await _webHostMessageService.SendMessageAndWaitAsync(elementEvent.ToJsonString());

            // Success needs a frameId and a string at response.text; a bare string message is
            // treated as the error text, and any other shape gives a generic error.
            if (result["message"]["frameId"].HasValue && result["message"]["response"]["text"].TryGetString( out var text))
            {
                return text;
            }
            else if (result["message"].TryGetString( out var error))
            {
                throw new CoreBrowserException($"Frame {_frameId}: {error}");
            }

            throw new CoreBrowserException($"Frame {_frameId}: Unknown error.");
        }

        private async Task SendKeysAsync(string text)
        {
            // The same 5 second span serves as both the token timeout and the wait time sent to
            // the host, so the token and the host wait end together.
            using var defaultCancel = new CancellationTokenSource(_waitLoadTimeout);

            var waitLoadEvent = new HostExchangeData.WaitLoadFunction(this._webHostMessageService.GetInstanceId(), _tabId, (int)_waitLoadTimeout.TotalMilliseconds)
            {
                FrameId = 0
            };
            await _webHostMessageService.SendMessageAndWaitAsync(waitLoadEvent.ToJsonString(), defaultCancel.Token);



            var elementEvent = new HostExchangeData.ElementSendKeysFunction(this._webHostMessageService.GetInstanceId(), _tabId)
            {
                ElementId = this._elementId,
                FrameId = this._frameId,
                Text = text
            };

            // The keystroke request itself is sent without a token.
            var result = await _webHostMessageService.SendMessageAndWaitAsync(elementEvent.ToJsonString());

            // A non-string response is taken as success; only a string other than "complete"
            // throws.
            if (result["message"]["response"].TryGetString( out var message))
            {
                if (message != "complete")
                {
                    throw new CoreBrowserException($"Frame {_frameId}: {message}");
                }
            }
        }

        /// <summary>
        /// timeout_ms is sent to the host with the click and reused as the load-wait limit
        /// afterwards; ct cancels both.
        /// </summary>
        private async Task ClickAsync(int timeout_ms, CancellationToken ct)
        {

            var elementEvent = new HostExchangeData.ElementClickFunction(this._webHostMessageService.GetInstanceId(), _tabId, timeout_ms)
            {
                ElementId = this._elementId,
                FrameId = this._frameId
            };


            var result = await _webHostMessageService.SendMessageAndWaitAsync(elementEvent.ToJsonString(), ct);
            if (result["message"]["response"].TryGetString( out var message))
            {
                if (message != "complete")
                {
                    throw new CoreBrowserException($"Frame {_frameId}: {message}");
                }

                // Runs only after a "complete" string response, so navigation started by the click
                // has finished before Click returns.
                _browser.WaitLoad(ct, timeout_ms);
            }
        }


        /// <summary>
        /// Fifteen seconds, used by every request except the position, click and keystroke calls.
        /// </summary>
        private CancellationTokenSource CreateDefaultCancellationTokenSource() => new CancellationTokenSource(15000);

        /// <summary>
        /// Five seconds, used only before sending keys.
        /// </summary>
        static readonly TimeSpan _waitLoadTimeout = TimeSpan.FromSeconds(5);
    }
}
