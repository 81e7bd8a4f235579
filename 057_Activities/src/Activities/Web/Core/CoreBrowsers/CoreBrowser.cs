/*
 * Drives a Chromium-based browser by sending JSON requests through a shared web host message
 * service and reading the JSON replies. Each public member calls an async counterpart through
 * GetTaskResultSync or TaskRunSync. That counterpart builds a request object from the service
 * instance id, the current TabId and a timeout, sends it serialized, and checks the reply's
 * "message" part. TabId is the shared state every request addresses. InitAsync must set it and
 * IsBrowserReady before other calls, and CreateTab and SwitchToTab later change it. Replies that
 * do not match the expected shape become CoreBrowserException or InvalidOperationException.
 */
using System.Text;
using System.Diagnostics;
using System.Text.Json;
using VALVINOR.Extensions;
using VALVINOR.Serialization;
using Splat;
using ObsaNex.Helpers.Pipes;
using ObsaNex.Helpers.Pipes.Services;
using Web.Core.Browsers.Chromium;
using Activities.Web.Core.CoreBrowsers.ChromiumBrowsers;
using Activities.Web.Core.HostExchangeData;
using ObsaNex.Helpers.Pipes.Services.Exceptions;
using Activities.Web.Properties;
using CodeContractor.JsonServices;

namespace Activities.Web.Core.CoreBrowsers;

public class CoreBrowser : global::Web.Core.Browsers.Chromium.ChromiumBrowser
{
    /// <summary>
    /// Resolved once, when the type is first used, and shared by every CoreBrowser instance, so all
    /// of them talk through the same service.
    /// </summary>
    protected static readonly IWebHostMessageService webHostMessageService = Locator.Current.GetRequiredService<IWebHostMessageService>();

    /// <summary>
    /// Static, so the user name from the base class is read once and the name stays fixed for the
    /// process.
    /// </summary>
    protected static string DefaultPipeName { get; } = $"chromeMessagingPipe_{(global::Web.Core.Browsers.Chromium.ChromiumBrowser.UserName)}";

    /// <summary>
    /// Milliseconds InitAsync waits after launching the process before its first request, giving
    /// the browser time to start.
    /// </summary>
    private const int BrowserStartDelay = 5000;
    /// <summary>
    /// Used by CloseAsync as both the token and request timeout when force is true; Close passes
    /// the default false, so it uses Timeout_ms.
    /// </summary>
    private const int ForceCloseBrowserDelay = 1000;

    /// <summary>
    /// InitAsync sets this once a tab id arrives; while it is true, InitAsync returns at once
    /// without launching anything.
    /// </summary>
    public bool IsBrowserReady { get; set; }

    /// <summary>
    /// Timeout of each request to the web host, 15 s.
    /// </summary>
    protected int Timeout_ms { get; set; } = 15000;

    /// <summary>
    /// Asks the web host for the current tab's address on every read; nothing is cached.
    /// </summary>
    public override string URL =>
        GetUrlAsync()
        .GetTaskResultSync();

    public override string BrowserName { get; }

    public override string ProcessName { get; }

    /// <summary>
    /// A reply without "message" throws; a missing or null "url" inside it yields an empty string.
    /// </summary>
    private async Task<string> GetUrlAsync()
    {
        using var defaultCancel = CreateDefaultTimeoutTokenSource();

        var getUrlFunction = new GetUrlFunction(webHostMessageService.GetInstanceId(), TabId, Timeout_ms);
        var result = await webHostMessageService.SendMessageAndWaitAsync(getUrlFunction.ToJsonString(), defaultCancel.Token);

        if (result["message"].HasValue == false)
            throw new CoreBrowserException(result["message"].GetString());

        return result["message"]["url"].GetString() ?? string.Empty;
    }

    /// <summary>
    /// Throws here; a derived class must override it.
    /// </summary>
    public virtual void RunBrowser(string launchArguments, string incognitoArg) =>
        throw new NotImplementedException();

    /// <summary>
    /// InitAsync calls this to launch the process, so a derived class must override it before
    /// InitAsync can succeed.
    /// </summary>
    public virtual Process RunCoreBrowser(string launchArguments, string incognitoArg) =>
        throw new NotImplementedException();

    /// <summary>
    /// The timeout argument is in milliseconds. It is linked with the caller's token, so whichever
    /// fires first cancels the start delay, the load wait and the tab query.
    /// </summary>
    public async Task<bool> InitAsync(string? launchArguments, string? incognitoArg, int timeout, CancellationToken cancellationToken)
    {
        if (IsBrowserReady == false)
        {
            // Example: timeout 30000 cancels the linked token 30 s from here, unless
            // cancellationToken is cancelled sooner.
            using var timeoutCancellation = new CancellationTokenSource(timeout);
            using var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutCancellation.Token);

            // Tab 0 is passed because no tab is known yet; the reply is expected to name the
            // active tab.
            var checkBrowserFunction = new GetActiveInfoFunction(webHostMessageService.GetInstanceId(), 0, Timeout_ms);
            var msgBrowseFunction = checkBrowserFunction.ToJsonString();
            Process process = RunCoreBrowser(launchArguments, incognitoArg);

            // This delay sits outside the try, so a cancellation here surfaces as
            // OperationCanceledException rather than CoreBrowserException.
            await Task.Delay(BrowserStartDelay, linkedTokenSource.Token);

            try
            {
                await WaitLoadAsync(linkedTokenSource.Token);

                var msgBrowse = await webHostMessageService.SendMessageAndWaitAsync(msgBrowseFunction, linkedTokenSource.Token);

                // An empty JSON object means the browser answered without tab data. The process is
                // killed and initialisation starts over with the same arguments and a fresh
                // timeout, then true is returned.
                if (msgBrowse.ToString() == "{}")
                {
                    process.Kill();

                    await InitAsync(launchArguments, incognitoArg, timeout, cancellationToken);
                    return true;
                }

                // Only an integer "tabId" marks the browser ready; any other reply is treated as a
                // connection failure.
                if (msgBrowse["tabId"].TryGetInt32(out int tabId))
                {
                    TabId = tabId;
                    IsBrowserReady = true;
                }
                else
                    throw new CoreBrowserException("Connection failure.");
            }
            catch (WebHostConnectException)
            {
                // Only WebHostConnectException is translated here; other exceptions, cancellation
                // included, propagate unchanged.
                throw new CoreBrowserException(ChromiumResources.WebHost_Error_Connection);
            }

            return IsBrowserReady;
        }

        return IsBrowserReady;
    }

    public override ISerializableIdentifier<global::Web.Core.Browsers.Chromium.ChromiumBrowser> GetIdentifier() =>
        throw new NotSupportedException("This browser instance does not support serialization.");

    public override string ExecuteJSCode(string jscode) =>
        ExecuteJsCodeAsync(jscode)
        .GetTaskResultSync();

    /// <summary>
    /// Backslashes are doubled and zero-width spaces (U+200B) removed before the script is sent.
    /// The script is then wrapped in a function so that a top-level return statement works.
    /// Example: "return 1+1" becomes "function func(){ return 1+1}; func();".
    /// </summary>
    private async Task<string> ExecuteJsCodeAsync(string jscode)
    {
        jscode = jscode.Replace("\\", "\\\\").Replace("\u200B", string.Empty);
        jscode = "function func(){ " + jscode + "}; func();";

        using var defaultCancel = CreateDefaultTimeoutTokenSource();

        var getJSCodeFunction = new ExecuteJsCodeFunction(webHostMessageService.GetInstanceId(), TabId, Timeout_ms) { JsCode = jscode, FrameId = 0 };
        var result = await webHostMessageService.SendMessageAndWaitAsync(getJSCodeFunction.ToJsonString(), defaultCancel.Token);

        if (result["message"].HasValue == false)
            throw new CoreBrowserException("Error executing JS code.");

        // A valid reply has "frameId" and a boolean "response.haveError". If haveError is true,
        // the error text (possibly null) is thrown. If it is false, "response.text" is returned,
        // or an empty string when it is not a string.
        if (result["message"]["frameId"].HasValue && result["message"]["response"]["haveError"].TryGetBoolean(out bool flag))
        {
            if (flag)
            {
                result["message"]["response"]["text"].TryGetString(out string? error_message);
                throw new CoreBrowserException(error_message);
            }
            else
            {
                if (result["message"]["response"]["text"].TryGetString(out string? text))
                    return text;

                return string.Empty;
            }
        }
        else
            throw new CoreBrowserException("Error executing JS code.");
    }

    public override string GetHTML() =>
        GetHtmlAsync()
        .GetTaskResultSync();

    /// <summary>
    /// Returns the HTML of frame 0; a null "html" becomes an empty string.
    /// </summary>
    private async Task<string> GetHtmlAsync()
    {
        using var defaultCancel = CreateDefaultTimeoutTokenSource();

        var getHtmlFunction = new GetHtmlFunction(webHostMessageService.GetInstanceId(), TabId, Timeout_ms) { FrameId = 0 };
        JsonObject msg = await webHostMessageService.SendMessageAndWaitAsync(getHtmlFunction.ToJsonString(), defaultCancel.Token);

        if (msg["message"].HasValue)
            return msg["message"]["html"].GetString() ?? string.Empty;

        throw new CoreBrowserException(msg["message"].GetString());
    }

    public override string[] GetFramesHtml() =>
        GetFramesHtmlAsync()
        .GetTaskResultSync();

    /// <summary>
    /// Uses the raw-string variant of the send call and parses the reply itself. Returns the result
    /// as a JsonDocument, disposed at the end.
    /// </summary>
    private async Task<string[]> GetFramesHtmlAsync()
    {
        using var defaultCancel = CreateDefaultTimeoutTokenSource();

        var htmlFrameFunction = new GetFramesHtmlFunction(webHostMessageService.GetInstanceId(), TabId, Timeout_ms) { FrameId = 0 };
        var respond = await webHostMessageService.SendMessageAndWaitSourceAsync(htmlFrameFunction.ToJsonString(), defaultCancel.Token);

        using var msg = JsonDocument.Parse(respond);

        var message = msg.RootElement.GetProperty("message");

        // Both "message" and its "frameId" must be JSON objects; otherwise the whole raw reply
        // becomes the exception text.
        if (message.ValueKind != JsonValueKind.Object ||
            message.GetProperty("frameId").ValueKind != JsonValueKind.Object)
            throw new CoreBrowserException(respond);

        var totalCountFrameHtml = 0;

        // "totalFramesCount" must be an int32 or the reply is rejected; the returned array is
        // built from "frames" alone.
        if (!message.GetProperty("totalFramesCount").TryGetInt32(out totalCountFrameHtml))
            throw new CoreBrowserException(respond);

        // Frames keep the reply's order; null entries become empty strings.
        var framesHtmlArray = (from frame in message.GetProperty("frames").EnumerateArray()
                               select frame.GetString() ?? string.Empty).ToArray();

        return framesHtmlArray;
    }

    public override void Navigate(string url, int timeoutMilliseconds) =>
        NavigateAsync(url, timeoutMilliseconds)
        .TaskRunSync();

    /// <summary>
    /// One token with timeoutMilliseconds covers the tab lookup and the navigate request.
    /// </summary>
    protected async Task NavigateAsync(string url, int timeoutMilliseconds)
    {
        using var cancellationTokenSource = new CancellationTokenSource(timeoutMilliseconds);

        url = GuardUrl(url);
        // Backslash, double quote and single quote are escaped, so "it's" is sent as "it\'s".
        url = url.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("'", "\\'");

        // With no tab known yet, the active tab is looked up first; if the reply has no integer
        // "tabId", TabId stays 0.
        if (TabId == 0)
        {
            var getActiveInfoFunction = new GetActiveInfoFunction(webHostMessageService.GetInstanceId(), TabId, Timeout_ms);
            var responseActiveInfo = await webHostMessageService.SendMessageAndWaitAsync(getActiveInfoFunction.ToJsonString(), cancellationTokenSource.Token);

            if (responseActiveInfo["tabId"].TryGetInt32(out int tabId))
                TabId = tabId;
        }

        var navigateFunction = new NavigateFunction(webHostMessageService.GetInstanceId(), TabId, Timeout_ms) { Url = url };

        var response = await webHostMessageService.SendMessageAndWaitAsync(navigateFunction.ToJsonString(), cancellationTokenSource.Token);

        // "complete" leads to a page-load wait with a fresh timeoutMilliseconds and no
        // cancellation token. Any other string throws. A non-string "message" returns without
        // waiting.
        if (response["message"].TryGetString(out string? message))
        {
            if ("complete".Equals(message))
                await WaitLoadAsync(CancellationToken.None, timeoutMilliseconds);
            else
                throw new CoreBrowserException(message);
        }
    }

    public override void WaitLoad(CancellationToken ct = default, int timeoutMilliseconds = 15000) =>
        WaitLoadAsync(ct, timeoutMilliseconds)
        .TaskRunSync();

    /// <summary>
    /// The linked token is created once here, so it expires timeoutMilliseconds after this method
    /// starts and bounds both phases together.
    /// </summary>
    protected async Task WaitLoadAsync(CancellationToken ct, int timeoutMilliseconds = 15000)
    {
        using var timeoutCancellation = new CancellationTokenSource(timeoutMilliseconds);
        using var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(ct, timeoutCancellation.Token);

        string? version = null;
        try
        {
            // проверка связи, а также получение версии
            var waitReadyFunction = new WaitLoadFunction(webHostMessageService.GetInstanceId(), TabId, timeoutMilliseconds) { FrameId = 0 };
            // Any failure of this first request, including cancellation, is reported as the server
            // being unavailable.
            var response = await webHostMessageService.SendMessageAndWaitAsync(waitReadyFunction.ToJsonString(), cancellationTokenSource.Token);

            if (response["message"]["response"].TryGetString(out string? msg))
                version = response["version"].GetString();
        }
        catch
        {
            throw new CoreBrowserException(ChromiumResources.ChromiumBrowser_Error_ServerIsNotAvailible);
        }

        // The frame wait runs only when the first reply carried a non-empty "version"; otherwise
        // the method returns after the first phase.
        if (!string.IsNullOrEmpty(version))
        {
            // The request timeout is 1500 ms longer than the wait timeout, e.g. 15000 gives 16500.
            // This lets the host report a finished or timed-out wait before the request itself
            // expires.
            var waitAllFramesFunction = new WaitAllFramesFunction(webHostMessageService.GetInstanceId(), TabId, timeoutMilliseconds + 1500) { WaitTimeout = timeoutMilliseconds };
            var respond = await webHostMessageService.SendMessageAndWaitSourceAsync(waitAllFramesFunction.ToJsonString(), cancellationTokenSource.Token);

            using var msg = JsonDocument.Parse(respond);
            var message = msg.RootElement.GetProperty("message");

            // A single object reply must carry response "complete". An array reply must have
            // "complete" in every element's "message.response". Any other value throws.
            if (message.ValueKind == JsonValueKind.Object)
            {
                if (message.GetProperty("response").GetString() != "complete")
                    throw new InvalidOperationException();
            }
            else
            {
                foreach (var element in message.EnumerateArray())
                {
                    if (element.GetProperty("message").GetProperty("response").GetString() != "complete")
                        throw new InvalidOperationException();
                }
            }
        }
    }

    public override void GoBack(int timeoutMilliseconds) =>
        GoBackAsync(timeoutMilliseconds)
        .TaskRunSync();

    /// <summary>
    /// timeout_ms bounds this request. CheckUrlAsync then starts its own timeout_ms budget, so with
    /// 10000 the whole call can take up to about 20 s.
    /// </summary>
    private async Task GoBackAsync(int timeout_ms)
    {
        using CancellationTokenSource defaultCancel = new(timeout_ms);

        var goBackFunction = new GoBackFunction(webHostMessageService.GetInstanceId(), TabId, timeout_ms);
        var result = await webHostMessageService.SendMessageAndWaitAsync(goBackFunction.ToJsonString(), defaultCancel.Token);

        await CheckUrlAsync(timeout_ms, result);
    }

    public override void GoForward(int timeoutMilliseconds) =>
        GoForwardAsync(timeoutMilliseconds)
        .TaskRunSync();

    private async Task GoForwardAsync(int timeout_ms)
    {
        using CancellationTokenSource defaultCancel = new(timeout_ms);
        var goForwardFunction = new GoForwardFunction(webHostMessageService.GetInstanceId(), TabId, timeout_ms);
        var result = await webHostMessageService.SendMessageAndWaitAsync(goForwardFunction.ToJsonString(), defaultCancel.Token);

        await CheckUrlAsync(timeout_ms, result);
    }

    public override void RefreshPage(int timeoutMilliseconds) =>
        RefreshPageAsync(timeoutMilliseconds)
        .TaskRunSync();

    /// <summary>
    /// Unlike NavigateAsync, a non-string "message" also throws here, with a null message. The
    /// refresh request and the load wait share the one timeout.
    /// </summary>
    private async Task RefreshPageAsync(int timeoutMilliseconds)
    {
        using var cancellationTokenSource = new CancellationTokenSource(timeoutMilliseconds);

        var refreshPageFunction = new RefreshPageFunction(webHostMessageService.GetInstanceId(), TabId, timeoutMilliseconds);
        var response = await webHostMessageService.SendMessageAndWaitAsync(refreshPageFunction.ToJsonString(), cancellationTokenSource.Token);

        if (response["message"].TryGetString(out string? message) && "complete".Equals(message))
            await WaitLoadAsync(cancellationTokenSource.Token, timeoutMilliseconds);
        else
            throw new CoreBrowserException(message);
    }

    /// <summary>
    /// A reply carrying "version" is replaced by a CheckUrl request sent 500 ms later. Then
    /// "complete" waits for the page load, another string throws, and a reply without a string
    /// response returns quietly.
    /// </summary>
    private async Task CheckUrlAsync(int timeout_ms, JsonObject response)
    {
        using var timeout_cancel = new CancellationTokenSource(timeout_ms);

        if (response["version"].HasValue)
        {
            await Task.Delay(500, timeout_cancel.Token);

            var checkUrlFunction = new CheckUrlFunction(webHostMessageService.GetInstanceId(), TabId, timeout_ms);
            response = await webHostMessageService.SendMessageAndWaitAsync(checkUrlFunction.ToJsonString(), timeout_cancel.Token);
        }

        if (response["message"].HasValue && response["message"]["response"].TryGetString(out string? answer))
        {
            if (answer == "complete")
                await WaitLoadAsync(timeout_cancel.Token, timeout_ms);
            else
                throw new CoreBrowserException(answer);
        }
    }

    public override void Close() =>
        CloseAsync()
        .TaskRunSync();

    /// <summary>
    /// The close reply is awaited but not inspected.
    /// </summary>
    private async Task CloseAsync(bool force = false)
    {
        using var defaultCancel = new CancellationTokenSource(force ? ForceCloseBrowserDelay : Timeout_ms);

        var closeFunction = new CloseFunction(webHostMessageService.GetInstanceId(), TabId, force ? ForceCloseBrowserDelay : Timeout_ms);
        await webHostMessageService.SendMessageAndWaitAsync(closeFunction.ToJsonString(), defaultCancel.Token);
    }

    #region Tabs

    public override void CreateTab() =>
        CreateTabAsync()
        .TaskRunSync();

    /// <summary>
    /// The request is sent with the current TabId; if the reply has no integer "tabId", TabId keeps
    /// its old value.
    /// </summary>
    private async Task CreateTabAsync()
    {
        using var defaultCancel = CreateDefaultTimeoutTokenSource();

        var createTabFunction = new CreateTabFunction(webHostMessageService.GetInstanceId(), TabId, Timeout_ms);
        var result = await webHostMessageService.SendMessageAndWaitAsync(createTabFunction.ToJsonString(), defaultCancel.Token);

        // The new tab becomes the one later requests address.
        if (result["tabId"].TryGetInt32(out int tabId))
            TabId = tabId;
    }

    public override void SwitchToTab(string tabTitle) =>
        SwitchToTabAsync(tabTitle)
        .TaskRunSync();

    /// <summary>
    /// Looks a tab up by its title. An integer reply is the new TabId, with -1 meaning not found. A
    /// non-integer reply is thrown as its string text.
    /// </summary>
    private async Task SwitchToTabAsync(string tabTitle)
    {
        using var defaultCancel = CreateDefaultTimeoutTokenSource();

        var switchToTabFunction = new GetTabIdByTabHeaderFunction(webHostMessageService.GetInstanceId(), TabId, Timeout_ms) { TabHeader = tabTitle };
        var result = await webHostMessageService.SendMessageAndWaitAsync(switchToTabFunction.ToJsonString(), defaultCancel.Token);

        if (result["message"].TryGetInt32(out int id))
        {
            if (id == -1)
                throw new InvalidOperationException("Ошибка создания вкладки.");

            TabId = id;
        }
        else
        {
            result["message"].TryGetString(out string? message);
            throw new InvalidOperationException(message);
        }
    }

    public override IReadOnlyList<string> GetOpenedTabs() =>
        GetOpenedTabsAsync()
        .GetTaskResultSync();

    /// <summary>
    /// "message" holds a JSON array as a string; each element's "title" is returned in order. A
    /// missing or empty string yields an empty list, and a null title becomes an empty string.
    /// </summary>
    private async Task<IReadOnlyList<string>> GetOpenedTabsAsync()
    {
        using var defaultCancel = CreateDefaultTimeoutTokenSource();

        var tabsGetActiveTabs = new TabGetActiveTabsFunction(webHostMessageService.GetInstanceId(), TabId, Timeout_ms);
        var responce = await webHostMessageService.SendMessageAndWaitAsync(tabsGetActiveTabs.ToJsonString(), defaultCancel.Token);
        responce["message"].TryGetString(out string? answer);

        if (string.IsNullOrEmpty(answer))
            return Array.Empty<string>();

        using var json = JsonDocument.Parse(answer);

        return json.RootElement.EnumerateArray()
            .Select(title => title.GetProperty("title").GetString() ?? string.Empty)
            .ToArray();
    }

    #endregion

    /// <summary>
    /// Cancels after Timeout_ms (15000 unless changed); every caller disposes it with using.
    /// </summary>
    protected CancellationTokenSource CreateDefaultTimeoutTokenSource() =>
        new(Timeout_ms);
}
