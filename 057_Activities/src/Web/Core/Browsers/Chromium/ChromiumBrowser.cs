/*
 * Drives a Chromium-family browser by sending request objects, each tagged with a channel name and
 * tab id, and reading the JSON reply's "message" field. Init must run first: it either attaches to
 * a channel that already answers and opens a new window there, or starts the browser process and
 * waits for the first connection. Either way it sets CurrentPipeName and TabId, which every later
 * call uses. Replies may come wrapped in a frame envelope holding "frameId" and "response", and
 * most methods unwrap that before reading. Static helpers search all answering channels for a tab
 * by header, URL or active state and return its id with the channel name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Activities.Web.Core.HostExchangeData;
using Activities.Web.Core.Browsers;
using Activities.Web.Core.Elements;
using Activities.Web.Core.Extensions;
using Activities.Web.Core.WebActions;
using Activities.Web.Properties;
using VALVINOR.Serialization;
using CodeContractor.FeatureManagement;
using Newtonsoft.Json.Linq;
using EVVIVIO.FeatureFlags;
using ObsaNex.Helpers;
using Web.Core.Browsers;
using Web.Core.Enums;
using Web.Core.Properties;
using Web.Core.WebActions;
using NLog;
using static System.Runtime.InteropServices.RuntimeInformation;
using static Web.Core.Browsers.Chromium.ChromiumMessagingClient;

namespace Web.Core.Browsers.Chromium;

public abstract class ChromiumBrowser : WebBrowser, IIdentifiable<ChromiumBrowser>, IIdentifiable
{
	/// <summary>
	/// Pause between polling rounds in GetResponseAsync; a 2-second timeout allows roughly eight
	/// rounds.
	/// </summary>
	private static readonly TimeSpan GetResponseIterationDelay = TimeSpan.FromMilliseconds(value: 250.0);

	public int TabId { get; set; }

	public string CurrentPipeName { get; protected set; }

	public abstract string BrowserName { get; }

	public abstract string ProcessName { get; }

	protected internal static string UserName
	{
		get
		{
			string name = (IsOSPlatform(OSPlatform.Windows) ? WindowsIdentity.GetCurrent().Name : Environment.UserName);
			return name.Replace("\\", "_").Replace("-", "_").Replace(".", "_");
		}
	}

	public override string URL => GetURL();

	/// <summary>
	/// Both shorter overloads pass null for the missing arguments and end in the four-argument
	/// Init.
	/// </summary>
	protected void Init(string defaultPipeName, CancellationToken cancellationToken)
	{
		Init(defaultPipeName, null, cancellationToken);
	}

	protected void Init(string defaultPipeName, string launchArguments, CancellationToken cancellationToken)
	{
		Init(defaultPipeName, launchArguments, null, cancellationToken);
	}

	protected void Init(string defaultPipeName, string launchArguments, string incognitoArg, CancellationToken cancellationToken)
	{
		if (string.IsNullOrWhiteSpace(defaultPipeName))
		{
			throw new ArgumentNullException("defaultPipeName");
		}
		// Each key of the returned dictionary is the name of a channel that answered; an empty
		// dictionary means nothing is listening yet.
		Dictionary<string, JObject> activeTabInfos = SendWithResponseToAll(new GetActiveInfoFunction(defaultPipeName, 0, DefaultTimeout));
		// Only when both strings are given and the launch arguments contain the incognito switch
		// does Init skip attaching and start a new process instead.
		bool isIncognitoLaunch = launchArguments != null && incognitoArg != null && launchArguments.Contains(incognitoArg);
		if (activeTabInfos.Count > 0 && !isIncognitoLaunch)
		{
			// With several answering channels, the last entry in dictionary enumeration order is
			// chosen.
			CurrentPipeName = activeTabInfos.Last().Key;
			try
			{
				// Any failure here, such as a reply without "tabId", leaves TabId at 0 instead of
				// stopping Init.
				TabId = int.Parse(SendWithResponse(new CreateWindowFunction(CurrentPipeName, 0, DefaultTimeout))["tabId"].ToString());
			}
			catch
			{
				TabId = 0;
			}
			return;
		}
		try
		{
			ProcessHelper.Start(ProcessName, launchArguments);
			// When the flag is on, Init polls every 100 ms for up to 15 seconds for the host
			// process. Reaching the deadline without finding it is not an error; the connection
			// wait below decides.
			if (RpaFeatureManager.Default.IsEnabled(Features.Web_EnableWaitingLaunchChromiumHost))
			{
				DateTime waitUntil = DateTime.Now.AddMilliseconds(15000.0);
				while (DateTime.Now < waitUntil)
				{
					if (System.Diagnostics.Process.GetProcessesByName("ChromeMessagingHost").Length != 0)
					{
						break;
					}
					cancellationToken.ThrowIfCancellationRequested();
					Thread.Sleep(100);
				}
			}
		}
		catch (OperationCanceledException)
		{
			throw;
		}
		catch
		{
			throw new Exception(string.Format(ChromiumResources.ChromiumBrowser_Error_BrowserIsNotInstalled, BrowserName));
		}
		// Allows 15 seconds for a first connection; a null result means none arrived.
		using (CancellationTokenSource timeout = new CancellationTokenSource(15000))
		{
			CurrentPipeName = WaitFirstConnection(defaultPipeName, timeout.Token);
		}
		if (CurrentPipeName == null)
		{
			throw new Exception(string.Format(ChromiumResources.ChromiumBrowser_Error_HostIsNotAvaliable, BrowserName));
		}
		// On a fresh launch the tab id comes from the active-tab reply, and a missing or
		// non-numeric "tabId" throws here.
		TabId = int.Parse(SendWithResponse(new GetActiveInfoFunction(CurrentPipeName, 0, DefaultTimeout))["tabId"].ToString());
	}

	/// <summary>
	/// Sends the request to all channels repeatedly until the predicate accepts the replies. The
	/// predicate is tested before the first delay, so at least one round is always sent.
	/// Cancellation is only seen during the delay, and the caller's token produces null just like
	/// the timeout, instead of an exception.
	/// </summary>
	private static async Task<Dictionary<string, JObject>> GetResponseAsync(AbstractFunction function, Func<Dictionary<string, JObject>, bool> predicate, TimeSpan timeout, CancellationToken cancellationToken)
	{
		Dictionary<string, JObject> result;
		using CancellationTokenSource timeoutCts = new CancellationTokenSource();
		using CancellationTokenSource combinedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutCts.Token);
		timeoutCts.CancelAfter(timeout);
		while (true)
		{
			Dictionary<string, JObject> response = SendWithResponseToAll(function);
			if (predicate(response))
			{
				result = response;
				break;
			}
			try
			{
				await Task.Delay(GetResponseIterationDelay, combinedCts.Token).ConfigureAwait(continueOnCapturedContext: false);
				continue;
			}
			catch (TaskCanceledException)
			{
				result = null;
			}
			break;
		}
		return result;
	}

	/// <summary>
	/// Any non-empty set of replies ends the polling; null means nothing answered in time and is
	/// reported as the host being unavailable.
	/// </summary>
	protected static async Task<(int TabId, string PipeName)> GetTabIdByHeaderAsync(string defaultPipeName, string browserName, string tabHeader, TimeSpan timeout, CancellationToken cancellationToken)
	{
		Dictionary<string, JObject> values = await GetResponseAsync(new GetTabIdByTabHeaderFunction(defaultPipeName, 0, Convert.ToInt32(timeout.TotalMilliseconds))
		{
			TabHeader = tabHeader
		}, (Dictionary<string, JObject> tabs) => tabs.Count > 0, timeout, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
		if (values == null)
		{
			throw new Exception(string.Format(ChromiumResources.ChromiumBrowser_Error_HostIsNotAvaliable, browserName));
		}
		// A channel matches when its message parses as an int other than -1, which marks "no such
		// tab". The default pair returned when nothing matches has a null key, which the check
		// below catches.
		KeyValuePair<string, JObject> keyValuePair = values.FirstOrDefault((KeyValuePair<string, JObject> x) => !string.IsNullOrWhiteSpace(x.Key) && int.TryParse(x.Value["message"].ToString(), out var result) && result != -1);
		if (string.IsNullOrWhiteSpace(keyValuePair.Key))
		{
			throw new Exception(string.Format(global::Web.Core.Properties.Resources.Error_TabIsNotFound, browserName));
		}
		return (TabId: int.Parse(keyValuePair.Value["message"].ToString()), PipeName: keyValuePair.Key);
	}

	/// <summary>
	/// Same polling as the header lookup, but this version tolerates a missing "message" field and
	/// reports a miss with AttachToTabUrlException. The timeout is sent in whole milliseconds, so
	/// 30 s becomes 30000.
	/// </summary>
	protected static async Task<(int TabId, string PipeName)> GetTabIdByUrlAsync(string defaultPipeName, string browserName, string tabUrl, bool exactMatch, TimeSpan timeout, CancellationToken cancellationToken)
	{
		if (string.IsNullOrWhiteSpace(tabUrl))
		{
			throw new ArgumentException("'tabUrl' cannot be null or whitespace.", "tabUrl");
		}
		Dictionary<string, JObject> values = await GetResponseAsync(new GetTabIdByTabUrlFunction(defaultPipeName, 0, Convert.ToInt32(timeout.TotalMilliseconds))
		{
			TabUrl = tabUrl,
			ExactMatch = exactMatch
		}, (Dictionary<string, JObject> tabs) => tabs.Count > 0, timeout, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
		if (values == null)
		{
			throw new Exception(string.Format(ChromiumResources.ChromiumBrowser_Error_HostIsNotAvaliable, browserName));
		}
		// The first channel whose reply parses as a tab id other than -1 wins; the remaining
		// channels are ignored.
		foreach (var kvp in values)
		{
			var value = kvp.Value;
			if (string.IsNullOrWhiteSpace(kvp.Key))
			{
				continue;
			}
			var message = value["message"];
			string messageText = message?.ToString();
			if (!int.TryParse(messageText, out var tabId) || tabId == -1)
			{
				continue;
			}
			return (TabId: tabId, PipeName: kvp.Key);
		}
		throw new AttachToTabUrlException(browserName, tabUrl);
	}

	/// <summary>
	/// Blocks on the task with DefaultTimeout and no cancellation; exceptions arrive wrapped in
	/// AggregateException because of .Result.
	/// </summary>
	[Obsolete("Use GetTabIdByHeaderAsync")]
	protected static (int TabId, string PipeName) GetTabIdByHeader(string defaultPipeName, string browserName, string tabHeader)
	{
		return GetTabIdByHeaderAsync(defaultPipeName, browserName, tabHeader, TimeSpan.FromMilliseconds(DefaultTimeout), default(CancellationToken)).Result;
	}

	[Obsolete("Use GetTabIdByUrlAsync")]
	protected static (int TabId, string PipeName) GetTabIdByUrl(string defaultPipeName, string browserName, string tabUrl, bool exactMatch)
	{
		return GetTabIdByUrlAsync(defaultPipeName, browserName, tabUrl, exactMatch, TimeSpan.FromMilliseconds(DefaultTimeout), default(CancellationToken)).Result;
	}

	/// <summary>
	/// Makes a single query with no retry, and reads "tabId" rather than "message" from each reply.
	/// </summary>
	protected static (int TabId, string PipeName) GetActiveTabId(string pipeName, string browserName)
	{
		Dictionary<string, JObject> values = SendWithResponseToAll(new GetActiveInfoFunction(pipeName, 0, DefaultTimeout));
		if (values.Count == 0)
		{
			throw new Exception(string.Format(ChromiumResources.ChromiumBrowser_Error_HostIsNotAvaliable, browserName));
		}
		KeyValuePair<string, JObject> keyValuePair = values.FirstOrDefault((KeyValuePair<string, JObject> x) => !string.IsNullOrWhiteSpace(x.Key) && int.TryParse(x.Value["tabId"].ToString(), out var result) && result != -1);
		if (string.IsNullOrWhiteSpace(keyValuePair.Key))
		{
			throw new Exception(string.Format(global::Web.Core.Properties.Resources.Error_TabIsNotFound, browserName));
		}
		return (TabId: int.Parse(keyValuePair.Value["tabId"].ToString()), PipeName: keyValuePair.Key);
	}

	/// <summary>
	/// A message with child values is an object carrying "url"; a plain value is treated as error
	/// text and thrown.
	/// </summary>
	private string GetURL()
	{
		using (CancellationTokenSource timeout = new CancellationTokenSource(15000))
		{
			WaitForConnection(CurrentPipeName, timeout.Token);
		}
		JToken result = SendWithResponse(new GetUrlFunction(CurrentPipeName, TabId, DefaultTimeout))["message"];
		if (result.HasValues)
		{
			return result["url"].ToString();
		}
		throw new Exception(result.ToString());
	}

	public override void Navigate(string url, int timeoutMilliseconds)
	{
		url = GuardUrl(url);
		// Backslashes are doubled before quotes are escaped, so the backslashes added for quotes
		// are not doubled again: a\b'c becomes a\\b\'c.
		url = url.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("'", "\\'");
		using (CancellationTokenSource timeout = new CancellationTokenSource(timeoutMilliseconds))
		{
			WaitForConnection(CurrentPipeName, timeout.Token);
		}
		string result = SendWithResponse(new NavigateFunction(CurrentPipeName, TabId, DefaultTimeout)
		{
			Url = url
		})["message"].ToString();
		// Only the literal "complete" counts as success; the page load is then awaited with the
		// same timeout.
		if (result == "complete")
		{
			WaitLoad(default(CancellationToken), timeoutMilliseconds);
			return;
		}
		throw new Exception(result);
	}

	/// <summary>
	/// Finishes GoBack and GoForward. A reply carrying "version" is not the final result: after 500
	/// ms the URL state is queried again with CheckUrlFunction.
	/// </summary>
	private void CheckUrl(int timeout_ms, JObject response)
	{
		if (response.ContainsKey("version"))
		{
			Task.Delay(500).Wait();
			using (CancellationTokenSource timeout = new CancellationTokenSource(timeout_ms))
			{
				WaitForConnection(CurrentPipeName, timeout.Token);
			}
			response = SendWithResponse(new CheckUrlFunction(CurrentPipeName, TabId, timeout_ms));
		}
		JToken token = response["message"];
		// The message may be a plain string or an object holding "response"; either way it is
		// reduced to one string.
		string result = ((token.HasValues && token.ToObject<JObject>().ContainsKey("response")) ? token["response"].ToString() : token.ToString());
		if (result == "complete")
		{
			WaitLoad(default(CancellationToken), timeout_ms);
			return;
		}
		throw new Exception(result);
	}

	public override void GoBack(int timeoutMilliseconds)
	{
		using (CancellationTokenSource timeout = new CancellationTokenSource(timeoutMilliseconds))
		{
			WaitForConnection(CurrentPipeName, timeout.Token);
		}
		JObject response = SendWithResponse(new GoBackFunction(CurrentPipeName, TabId, DefaultTimeout));
		CheckUrl(timeoutMilliseconds, response);
	}

	public override void GoForward(int timeoutMilliseconds)
	{
		using (CancellationTokenSource timeout = new CancellationTokenSource(timeoutMilliseconds))
		{
			WaitForConnection(CurrentPipeName, timeout.Token);
		}
		JObject response = SendWithResponse(new GoForwardFunction(CurrentPipeName, TabId, timeoutMilliseconds));
		CheckUrl(timeoutMilliseconds, response);
	}

	public override void RefreshPage(int timeoutMilliseconds)
	{
		using (CancellationTokenSource timeout = new CancellationTokenSource(timeoutMilliseconds))
		{
			WaitForConnection(CurrentPipeName, timeout.Token);
		}
		string result = SendWithResponse(new RefreshPageFunction(CurrentPipeName, TabId, DefaultTimeout))["message"].ToString();
		if (result == "complete")
		{
			WaitLoad(default(CancellationToken), timeoutMilliseconds);
			return;
		}
		throw new Exception(result);
	}

	/// <summary>
	/// Works in two phases. It first polls frame 0 until a usable result arrives. If the host
	/// reported a version, it then polls every frame until none is still loading. The caller's
	/// token and the timeout share one linked source.
	/// </summary>
	public override void WaitLoad(CancellationToken ct = default(CancellationToken), int timeoutMilliseconds = 15000)
	{
		int id = 0;
		CancellationTokenSource operationTimeout = CancellationTokenSource.CreateLinkedTokenSource(ct);
		operationTimeout.CancelAfter(timeoutMilliseconds);
		string result = null;
		bool isComplete = false;
		string version = null;
		JToken message = null;
		while (!operationTimeout.Token.IsCancellationRequested)
		{
			WaitForConnection(CurrentPipeName, operationTimeout.Token);
			JObject response = SendWithResponse(new WaitLoadFunction(CurrentPipeName, TabId, timeoutMilliseconds)
			{
				FrameId = id
			});
			message = response["message"];
			// A frame envelope without "response" is not an answer yet, so the loop asks again.
			if (message is JObject && message.ToObject<JObject>().ContainsKey("frameId") && !message.ToObject<JObject>().ContainsKey("response"))
			{
				continue;
			}
			result = ((message.HasValues && message.ToObject<JObject>().ContainsKey("frameId")) ? message["response"].ToString() : message.ToString());
			// The version is captured from the first reply that has one, and later replies do not
			// overwrite it.
			version = version ?? (response.HasValues && response.ToObject<JObject>().ContainsKey("version") ? response["version"].ToString() : null);
			// Polling continues only while the result equals this literal; any other result,
			// including "complete", ends the first phase.
			if (result != "EVVIVIO")
			{
				break;
			}
		}
		// Raises an error only for a non-complete result that came as an object with "response"
		// but no "frameId"; a timeout in that case gets the server-unavailable message.
		if (result != "complete" && message.ToObject<JObject>().ContainsKey("response") && !message.ToObject<JObject>().ContainsKey("frameId"))
		{
			if (operationTimeout.IsCancellationRequested)
			{
				throw new Exception(ChromiumResources.ChromiumBrowser_Error_ServerIsNotAvailible);
			}
			throw new Exception($"Frame {id}: {result}");
		}
		// A frame counts as still loading when its response is neither "complete" nor the
		// connection failure text, so frames that cannot be reached do not block completion.
		Func<JToken, bool> complete = (JToken c) => c["message"]["response"].ToString() != "complete";
		Func<JToken, bool> fail_connect = (JToken c) => c["message"]["response"].ToString() != "Could not establish connection. Receiving end does not exist.";
		JObject framesResponse = null;
		while (!operationTimeout.Token.IsCancellationRequested && version != null)
		{
			try
			{
				WaitForConnection(CurrentPipeName, operationTimeout.Token);
				// Each round waits a quarter of the timeout and gives the reply 1500 ms more:
				// 15000 ms yields WaitTimeout 3750 and a reply timeout of 5250.
				framesResponse = SendWithResponse(new WaitAllFramesFunction(CurrentPipeName, TabId, timeoutMilliseconds / 4 + 1500)
				{
					WaitTimeout = timeoutMilliseconds / 4
				});
			}
			catch
			{
				// Failed rounds are retried until the linked timeout fires.
				continue;
			}
			// Complete means no frame carrying a "response" is still pending.
			isComplete = framesResponse["message"].Children().Where((JToken c) => c.ToObject<JObject>().ContainsKey("response")).FirstOrDefault((JToken y) => complete(y) && fail_connect(y)) == null;
			if (isComplete)
			{
				break;
			}
		}
		// With no version the second phase is skipped and isComplete stays false, so a timeout
		// during the first phase also ends here with the unloaded error.
		if (operationTimeout.IsCancellationRequested && !isComplete)
		{
			throw new Exception(ChromiumResources.ChromiumBrowser_Error_Unloaded);
		}
	}

	/// <summary>
	/// Every error is swallowed, including a reply other than "complete", and the 1.5-second pause
	/// runs in all cases.
	/// </summary>
	public override void Close()
	{
		try
		{
			using (CancellationTokenSource timeout = new CancellationTokenSource(15000))
			{
				WaitForConnection(CurrentPipeName, timeout.Token);
			}
			string result = SendWithResponse(new CloseFunction(CurrentPipeName, TabId, DefaultTimeout))["message"].ToString();
			if (result != "complete")
			{
				throw new Exception(result);
			}
		}
		catch
		{
		}
		Task.Delay(1500).Wait();
	}

	public override string ExecuteJSCode(string jscode)
	{
		// Doubles backslashes and removes zero-width spaces before sending the script.
		jscode = jscode.Replace("\\", "\\\\").Replace("\u200b", string.Empty);
		// Wrapping lets the script use return. The newline keeps a trailing // comment from
		// swallowing the closing brace: "return 1 // x" becomes "function func(){ return 1 // x" +
		// newline + "}; func();".
		jscode = "function func(){ " + jscode + Environment.NewLine + "}; func();";
		using (CancellationTokenSource timeout = new CancellationTokenSource(15000))
		{
			WaitForConnection(CurrentPipeName, timeout.Token);
		}
		JToken message = SendWithResponse(new ExecuteJsCodeFunction(CurrentPipeName, TabId, DefaultTimeout)
		{
			FrameId = 0,
			JsCode = jscode
		})["message"];
		JToken result = ((message.HasValues && message.ToObject<JObject>().ContainsKey("frameId")) ? message["response"] : message);
		// A true "haveError" turns the reply text into an exception; otherwise "text" may be
		// absent and null is returned.
		if (result["haveError"].Value<bool>())
		{
			throw new Exception(result["text"].ToString());
		}
		return result["text"]?.ToString();
	}

	public override string GetHTML()
	{
		using (CancellationTokenSource timeout = new CancellationTokenSource(15000))
		{
			WaitForConnection(CurrentPipeName, timeout.Token);
		}
		JToken message = SendWithResponse(new GetHtmlFunction(CurrentPipeName, TabId, DefaultTimeout)
		{
			FrameId = 0
		})["message"];
		// Only frame 0 is requested; the envelope is unwrapped before "html" is read.
		JToken result = ((message.HasValues && message.ToObject<JObject>().ContainsKey("frameId")) ? message["response"] : message);
		if (result.HasValues)
		{
			return result["html"].ToString();
		}
		throw new Exception(result.ToString());
	}

	public override string[] GetFramesHtml()
	{
		using (CancellationTokenSource timeout = new CancellationTokenSource(15000))
		{
			WaitForConnection(CurrentPipeName, timeout.Token);
		}
		JToken message = SendWithResponse(new GetFramesHtmlFunction(CurrentPipeName, TabId, DefaultTimeout)
		{
			FrameId = 0
		})["message"];
		JToken response = ((message.HasValues && message.ToObject<JObject>().ContainsKey("frameId")) ? message["response"] : message);
		// A reply without a "frames" array is treated as an error and its text is thrown.
		string[] content = response["frames"]?.ToObject<string[]>();
		if (content != null)
		{
			return content;
		}
		throw new Exception(response.ToString());
	}

	public override WebElement FindElement(string path, ElementSearchBy searchBy, int timeoutMilliseconds, Action checkPauseOrCancel, CancellationToken cancellationToken = default(CancellationToken))
	{
		using (CancellationTokenSource timeout = new CancellationTokenSource(timeoutMilliseconds))
		{
			WaitForConnection(CurrentPipeName, timeout.Token);
		}
		// The reply timeout is the search time plus 1000 ms, so 5000 becomes 6000, giving the host
		// time to finish its search and answer.
		JToken message = SendWithResponse(new FindElementFunction(CurrentPipeName, TabId, timeoutMilliseconds + 1000)
		{
			Path = path,
			SearchBy = (searchBy.ToString() ?? ""),
			SearchTimeout = timeoutMilliseconds
		})["message"];
		try
		{
			long result;
			// An envelope carries "elementId" and "frameId"; a plain message is an element id in
			// frame 0. An id of -1 means not found and yields null.
			if (message.HasValues && message.ToObject<JObject>().ContainsKey("frameId"))
			{
				result = long.Parse(message["elementId"].ToString());
				if (result == -1)
				{
					return null;
				}
				return new ChromiumElement(this, TabId, result, long.Parse(message["frameId"].ToString()));
			}
			result = long.Parse(message.ToString());
			if (result == -1)
			{
				return null;
			}
			return new ChromiumElement(this, TabId, result, 0L);
		}
		catch
		{
			throw new Exception(message.ToString());
		}
	}

	public override List<WebElement> FindElements(string path, ElementSearchBy searchBy, int timeoutMilliseconds, Action checkPauseOrCancel, CancellationToken cancellationToken = default(CancellationToken))
	{
		List<WebElement> elements = new List<WebElement>();
		using (CancellationTokenSource timeout = new CancellationTokenSource(timeoutMilliseconds))
		{
			WaitForConnection(CurrentPipeName, timeout.Token);
		}
		JToken result = SendWithResponse(new FindElementsFunction(CurrentPipeName, TabId, timeoutMilliseconds + 1000)
		{
			Path = path,
			SearchBy = (searchBy.ToString() ?? ""),
			SearchTimeout = timeoutMilliseconds
		})["message"];
		if (result.HasValues)
		{
			// An array holds one reply per frame. Each reply's "response" is either an object
			// keyed "0", "1", … holding element ids, or a plain value.
			if (result is JArray)
			{
				foreach (JToken frame in result.Children())
				{
					JToken frameMessage = frame["message"];
					long frameId = long.Parse(frameMessage["frameId"].ToString());
					JToken data = frameMessage["response"];
					if (data.HasValues)
					{
						for (int i = 0; i < data.Count(); i++)
						{
							elements.Add(new ChromiumElement(this, TabId, long.Parse(data[i.ToString()].ToString()), frameId));
						}
						continue;
					}
					// A plain per-frame value of -1 means no matches in that frame. Any other text
					// is logged as a warning rather than thrown, so the other frames still count.
					string response = data.ToString();
					if (response != "-1")
					{
						LogManager.GetCurrentClassLogger().Warn(string.Format(ChromiumResources.ChromiumBrowser_Warning_FindElements, frameId, CurrentPipeName, response));
					}
				}
				return elements;
			}
			// A non-array object is keyed by index strings, and every element belongs to frame 0.
			for (int i = 0; i < result.Count(); i++)
			{
				elements.Add(new ChromiumElement(this, TabId, long.Parse(result[i.ToString()].ToString()), 0L));
			}
		}
		else
		{
			// A plain -1 yields an empty list; any other plain value is thrown as an error.
			string response = result.ToString();
			if (response != "-1")
			{
				throw new Exception(response);
			}
		}
		return elements;
	}

	public override void CreateTab()
	{
		using (CancellationTokenSource timeout = new CancellationTokenSource(15000))
		{
			WaitForConnection(CurrentPipeName, timeout.Token);
		}
		// The new tab becomes the one later requests address.
		TabId = int.Parse(SendWithResponse(new CreateTabFunction(CurrentPipeName, TabId, DefaultTimeout))["tabId"].ToString());
	}

	/// <summary>
	/// Asks only the current channel, unlike GetTabIdByHeaderAsync. On -1, TabId stays unchanged
	/// and the error names the channel.
	/// </summary>
	public override void SwitchToTab(string tabTitle)
	{
		using (CancellationTokenSource timeout = new CancellationTokenSource(15000))
		{
			WaitForConnection(CurrentPipeName, timeout.Token);
		}
		int result = int.Parse(SendWithResponse(new GetTabIdByTabHeaderFunction(CurrentPipeName, TabId, DefaultTimeout)
		{
			TabHeader = tabTitle
		})["message"].ToString());
		if (result == -1)
		{
			throw new Exception(string.Format(global::Web.Core.Properties.Resources.Error_TabIsNotFound, CurrentPipeName));
		}
		TabId = result;
	}

	public override IReadOnlyList<string> GetOpenedTabs()
	{
		using (CancellationTokenSource timeout = new CancellationTokenSource(15000))
		{
			WaitForConnection(CurrentPipeName, timeout.Token);
		}
		// The message text is parsed again as JSON, and one title is taken from each tab entry.
		return JToken.Parse(SendWithResponse(new TabGetActiveTabsFunction(CurrentPipeName, TabId, DefaultTimeout))["message"].ToString()).Select((JToken tab) => tab.Value<string>("title")).ToArray();
	}

	/// <summary>
	/// Matches processes by executable name without extension, ignoring case, and only in the
	/// current session: "chrome.exe" matches "chrome". CloseMainWindow sends a close request and
	/// does not wait for exit.
	/// </summary>
	public override void CloseBrowser()
	{
		int session = System.Diagnostics.Process.GetCurrentProcess().SessionId;
		foreach (System.Diagnostics.Process process in System.Diagnostics.Process.GetProcesses().Where(delegate(System.Diagnostics.Process x)
		{
			if (string.Equals(x.ProcessName, Path.GetFileNameWithoutExtension(ProcessName), StringComparison.InvariantCultureIgnoreCase))
			{
				return x.SessionId == session;
			}
			return false;
		}).ToList())
		{
			process.CloseMainWindow();
		}
	}

	/// <summary>
	/// The untyped interface member forwards to the typed abstract GetIdentifier.
	/// </summary>
	ISerializableIdentifier IIdentifiable.GetIdentifier()
	{
		return GetIdentifier();
	}

	public abstract ISerializableIdentifier<ChromiumBrowser> GetIdentifier();
}
