/*
 * Drives a Chrome or Chromium browser by exchanging JSON messages through webHostMessageService
 * and by starting and closing its process. The static attach methods wait a fixed delay, ask the
 * host for the id of a tab matching a header or url, and build a browser of the requested type for
 * that tab through CoreBrowserBuilder. The element searches send find requests for the current
 * TabId and wrap each returned element id and frame id in a ChromiumCoreElement; the synchronous
 * overrides block on their async counterparts. RunCoreBrowser passes the launch arguments and
 * instance id to the process in base64 JSON, and CloseBrowser asks matching processes in this
 * session to close their windows.
 */
using Activities.Web.Core.HostExchangeData;

using CodeContractor.JsonServices;

using ObsaNex.Helpers;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;



namespace Activities.Web.Core.CoreBrowsers;


/// <summary>
/// Class allowing to set and control the settings of Google Chrome core browser.
/// Inherited from <see cref="CoreBrowser"/>
/// </summary>
public class ChromeCoreBrowser : CoreBrowser {


		/// <summary>
		/// Milliseconds waited, with cancellation, at the start of each attach method before the
		/// tab lookup is sent.
		/// </summary>
		private const int BrowserStartDelay = 3000;


		private const string BrowserNameConst = "Chrome";


		public override string BrowserName => BrowserNameConst;


		/// <summary>
		/// The Windows value carries an extension, which CloseCoreBrowser strips before comparing
		/// it with running process names.
		/// </summary>
		public override string ProcessName => OperatingSystem.IsWindows() ? "chrome.exe" : "chromium";


		private const string IncognitoArg = "--incognito";






		/// <summary>
		/// Uses only the constructor: it sends no message, waits for nothing and sets no tab id,
		/// unlike the builder-based attach methods.
		/// </summary>
		public static ChromeCoreBrowser AttachToActiveTab() {

			return new ChromeCoreBrowser();
		}

		/// <summary>
		/// Attach core browser to tab by given tab header
		/// </summary>
		/// <param name="tabHeader">Tab header</param>
		/// <param name="timeout">Timeout of attach to tab operation</param>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		public static async Task<T> AttachByTabHeaderAsync<T> ( string tabHeader, TimeSpan timeout, CancellationToken cancellationToken = default) where T : global::Web.Core.WebBrowser {

				// A cancelled token ends the wait with an exception, so no lookup message is sent.
				await Task.Delay(BrowserStartDelay, cancellationToken);

				// Tab id 0 is sent because no tab is known yet. Convert.ToInt32 rounds the
				// millisecond total and throws on values outside the int range, such as
				// TimeSpan.MaxValue.
				var msg = new GetTabIdByTabHeaderFunction(webHostMessageService.GetInstanceId(), 0, Convert.ToInt32(timeout.TotalMilliseconds)) {
						TabHeader = tabHeader
				};

				var searchTabMsg = await webHostMessageService.SendMessageAndWaitAsync(msg.ToJsonString(), cancellationToken);
				searchTabMsg["message"].TryGetInt32(out var tabId);

				// A negative tab id means no tab has that header, so attaching fails as by url.
				if (tabId < 0)
						throw new global::Web.Core.AttachToTabUrlException();

				// Picks the builder from T; the cast through object is needed because a concrete
				// browser type cannot be converted to T directly.
				if (typeof(T) == typeof(ChromeCoreBrowser)) {
						return (T)(object)await CoreBrowserBuilder.Instance.UseChrome().SetTabId(tabId).BuildAsync();
				}
				else if (typeof(T) == typeof(FirefoxCoreBrowser)) {
						return (T)(object)await CoreBrowserBuilder.Instance.UseFirefox().SetTabId(tabId).BuildAsync();
				}
				else if(typeof(T) == typeof(YandexCoreBrowser)) {
						return (T)(object)await CoreBrowserBuilder.Instance.UseYandex().SetTabId(tabId).BuildAsync();
				}

				// Any other WebBrowser subtype gets null instead of a browser.
				return default;
		}


		/// <summary>
		/// Attach core browser to tab by given url
		/// </summary>
		/// <param name="tabUrl">Exact or partial match of tab url</param>
		/// <param name="exactMatch">Exact or partial match</param>
		/// <param name="timeout">Timeout of attach to tab operation</param>
		/// <param name="cancellationToken"></param>
		/// <returns></returns>
		/// <exception cref="global::Web.Core.AttachToTabUrlException">If core browser can't attach to tab by it's given url</exception>
		public static async Task<T> AttachByTabUrlAsync<T> ( string tabUrl, bool exactMatch, TimeSpan timeout, CancellationToken cancellationToken = default) where T : global::Web.Core.WebBrowser {

				// wait until the browser has finished loading
				await Task.Delay(BrowserStartDelay, cancellationToken);

				var msg = new GetTabIdByTabUrlFunction(webHostMessageService.GetInstanceId(), 0, Convert.ToInt32(timeout.TotalMilliseconds)) {
						TabUrl = tabUrl,
						ExactMatch = exactMatch
				};

				var searchTabMsg = await webHostMessageService.SendMessageAndWaitAsync(msg.ToJsonString(), cancellationToken);
				searchTabMsg["message"].TryGetInt32(out var tabId);

				// A negative id means no open tab matched the url, with exact or partial matching
				// as requested.
				if (tabId < 0)
						throw new global::Web.Core.AttachToTabUrlException();

				if (typeof(T) == typeof(ChromeCoreBrowser)) {

						return (T)(object)await CoreBrowserBuilder.Instance.UseChrome().SetTabId(tabId).BuildAsync();

				} else if (typeof(T) == typeof(FirefoxCoreBrowser)) {

						return (T)(object)await CoreBrowserBuilder.Instance.UseFirefox()
								.SetTabId(tabId)
								.BuildAsync();
				}
				else if (typeof(T) == typeof(YandexCoreBrowser)) {

						return (T)(object)await CoreBrowserBuilder.Instance.UseYandex()
								.SetTabId(tabId)
								.BuildAsync();
				}

				return default;

		}








    
		/// <summary>
		/// Blocks the calling thread until the async search finishes and returns null when nothing
		/// was found.
		/// </summary>
		public override global::Web.Core.WebElement FindElement(string path, global::Web.Core.ElementSearchBy searchBy, int timeoutMilliseconds, Action checkPauseOrCancel, CancellationToken cancellationToken = default) {

				return TaskExtensions.GetTaskResultSync(FindElementAsync(path, searchBy, timeoutMilliseconds, cancellationToken));

		}
		
		
    /// <inheritdoc/>
    public override List<global::Web.Core.WebElement> FindElements (string path, global::Web.Core.ElementSearchBy searchBy, int timeoutMilliseconds, Action checkPauseOrCancel, CancellationToken cancellationToken = default) {
        // Unlike FindElement, this passes the pause-or-cancel action on to the async search.
        return TaskExtensions.GetTaskResultSync(FindElementsAsync(path, searchBy, timeoutMilliseconds, checkPauseOrCancel, cancellationToken));
    }

    private async Task<List<global::Web.Core.WebElement>> FindElementsAsync(string path, global::Web.Core.ElementSearchBy searchBy, int timeoutMilliseconds, Action checkPauseOrCancelAction, CancellationToken ct) {
        // Runs once, before any message is sent; a null action throws here.
        checkPauseOrCancelAction.Invoke();

        List<global::Web.Core.WebElement> result = new();
        

        // Both timeouts add 15000 ms to the caller's value, so 5000 becomes 20000.
        FindElementsFunction msg = new(webHostMessageService.GetInstanceId(),
                TabId, 15000 + timeoutMilliseconds) {
            Path = path,
            SearchBy = string.Empty + searchBy.ToString(),
            SearchTimeout = 15000 + timeoutMilliseconds
        };
        // The wait uses a token from CreateDefaultTimeoutTokenSource, so ct does not end it.
        string funcResponse = await webHostMessageService.SendMessageAndWaitSourceAsync(msg.ToJsonString(), CreateDefaultTimeoutTokenSource().Token);

        using JsonDocument elementsResponse = JsonDocument.Parse(funcResponse);

        JsonElement elementsArray = elementsResponse.RootElement.GetProperty("message");

        

        // A reply that is not an array is either -1, meaning no matches and an empty list, or
        // error text thrown as a CoreBrowserException.
        if (elementsArray.ValueKind != JsonValueKind.Array) {
						if (elementsArray.ToString() is not "-1" )
								throw new CoreBrowserException(elementsArray.ToString());
						return result;
        }
				
        // Each array entry holds one frame's results, and the elements of all frames are merged in
        // array order.
        foreach (JsonElement frameElements in elementsArray.EnumerateArray()) {

            JsonElement frameElementsMessage = frameElements.GetProperty("message");
            long frameId = frameElementsMessage.GetProperty("frameId").GetInt64();

            JsonElement response = frameElementsMessage.GetProperty("response");
            // A response that is not an object, such as null, adds nothing for that frame.
            if (response.ValueKind is JsonValueKind.Object) {
                foreach (JsonProperty elementId in response.EnumerateObject()) {
                    // Only the property values are used as element ids; the property names are
                    // ignored.
                    result.Add(new ChromiumCoreElement(this, TabId, elementId.Value.GetInt64(), frameId));
                }
            }
        }

        return result;
    }






		private async Task<global::Web.Core.WebElement> FindElementAsync ( string path, global::Web.Core.ElementSearchBy searchBy, int timeoutMilliseconds, CancellationToken ct ) {
				// The reply wait is 1000 ms longer than the search itself, so a 3000 ms search
				// waits 4000 ms for its reply.
				FindElementFunction msg = new(webHostMessageService.GetInstanceId(),
						TabId, timeoutMilliseconds + 1000) {
						Path = path,
						SearchBy = string.Empty + searchBy.ToString(),
						SearchTimeout = timeoutMilliseconds
				};
				var searchTabMsg = await webHostMessageService.SendMessageAndWaitAsync(msg.ToJsonString(), ct);

				// -1 marks "not found" and remains when the reply has no elementId.
				long elementId = -1;
				long frameId = -1;
				searchTabMsg["message"]["elementId"].TryGetInt64(out elementId);
				searchTabMsg["message"]["frameId"].TryGetInt64(out frameId);

				searchTabMsg["message"].TryGetInt32(out var messageCode);

				// A missing message, or a message that is the integer -1, also means not found.
				if (!searchTabMsg["message"].HasValue || messageCode == -1)
						elementId = -1;


				return elementId == -1 ? null : new ChromiumCoreElement(this, TabId, elementId, frameId);
		}




    
    
		public override Process RunCoreBrowser ( string launchArguments, string incognitoArg ) {

				// The payload holds the arguments as given, before incognito or --new-window is
				// appended below.
				var data = JsonSerializer.Serialize(new { arguments = launchArguments, id = webHostMessageService.GetInstanceId() });
				var base64Data = Convert.ToBase64String(Encoding.UTF8.GetBytes(data));

				// ("--foo", "--incognito") becomes "--foo --incognito". Arguments already holding
				// "--incognito" stay as they are. Otherwise " --new-window" is appended, so with
				// both null the result is " --new-window".
				if ( incognitoArg != null && (launchArguments == null || !launchArguments.Contains(incognitoArg)) )
						launchArguments += $" {incognitoArg}";
				else if ( launchArguments != null && launchArguments.Contains(IncognitoArg) ) {
						launchArguments ??= "";
				}
				else {
						launchArguments += " --new-window";
				}

				// The spinner value, a '#', the base64 payload, then the adjusted arguments.
				var processArguments = $"{webHostMessageService.DefaultSpinner}#{base64Data} {launchArguments}";

				return ProcessHelper.Start(ProcessName, processArguments);
		}



		public override void CloseBrowser () => CloseCoreBrowser(ProcessName);
		
		protected void CloseCoreBrowser ( string processName ) {
				// Only processes in the current session are closed, so those of other sessions are
				// left running.
				var id = Process.GetCurrentProcess().SessionId;

				// "chrome.exe" is compared as "chrome", ignoring case, because Process.ProcessName
				// carries no extension.
				var processes = Process.GetProcesses().Where(x => string.Equals(x.ProcessName, Path.GetFileNameWithoutExtension(processName), StringComparison.InvariantCultureIgnoreCase) && x.SessionId == id);
				foreach (var selectedProcess in processes) {
						// Asks each main window to close instead of killing the process.
						selectedProcess.CloseMainWindow();
				}
		}











}
