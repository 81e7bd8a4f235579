/*
 * Listens for user events in browser tabs on every named pipe the browser type exposes, and raises
 * them through a static event. Start records whether the recorder made the call, then launches one
 * background loop per pipe. Each loop waits for its pipe, asks the extension to start catching,
 * and polls every 100 ms until an event arrives or the token is cancelled, then raises
 * OnEventCatch with the pipe name as sender. Stop sends the matching stop request on each pipe.
 * StartSelector separately picks an element selector by feature flag and platform.
 */
using System.Diagnostics.CodeAnalysis;
using Activities.Web.Core;
using Activities.Web.Core.EventCatcher;
using Activities.Web.Core.HostExchangeData;
using CodeContractor.FeatureManagement;
using EVVIVIO.FeatureFlags;
using NLog;

namespace Web.Core.Browsers.Chromium;

public static class ChromiumEventCatcher
{
    public static event EventHandler<CatchEventArgs> OnEventCatch;
    /// <summary>
    /// Read each time a poll request is built, so changing it while loops run affects their next
    /// poll.
    /// </summary>
    public static bool LCtrlPressed { get; set; }
    /// <summary>
    /// Shared by all pipe loops and by Stop. A later Start call changes it for loops that are
    /// already running.
    /// </summary>
    private static bool _calledFromRecorder;

    public static IWebElementSelector StartSelector(bool calledFromRecorder, BrowserType browserType)
    {
        IElementSelector elementSelector = null;
        // The feature flag is checked before the platform. On Windows without the flag, the static
        // selector is returned without Start being called here.
        if (RpaFeatureManager.Default.IsEnabled(Features.Web_JsCoreApi))
        {
            elementSelector = new CoreBrowserElementSelector();
        }
        else if (OperatingSystem.IsWindows())
        {
            return new StaticChromiumElementSelector(calledFromRecorder, browserType);
        }
        else
        {
            elementSelector = new JsonRpcElementSelector();
        }

        try
        {
            elementSelector.Start(calledFromRecorder, browserType);
            return elementSelector;
        }
        catch
        {
            // A selector whose Start fails is disposed before the exception propagates, so callers
            // only receive started selectors.
            elementSelector.Dispose();
            throw;
        }
    }

    public static void Start(bool calledFromRecorder, BrowserType browserType, CancellationToken ct)
    {
        _calledFromRecorder = calledFromRecorder;

        foreach (var pipeName in new ChromiumPipesEnumerable(browserType))
        {
            // One background loop per pipe; tasks are not kept, so a fault that ends a loop is
            // only logged.
            _ = Task.Run(() => Start(pipeName, ct), ct).ContinueWith(t => LogManager.GetCurrentClassLogger().Error(t.Exception.GetBaseException(), $"Event catching on {pipeName} stopped."), TaskContinuationOptions.OnlyOnFaulted);
        }
    }

    private static void Start(string pipeName, CancellationToken ct)
    {
        // Wait first connect
        ChromiumMessagingClient.WaitForConnection(pipeName, ct);

        // Start
        while (!ct.IsCancellationRequested)
        {
            // Tab 0 with a one-second timeout. The start request is re-sent at the top of each
            // iteration, which means after every caught event.
            var startEventCatcherFunc = new StartEventCatcherFunction(pipeName, 0, 1000)
            {
                CalledFromRecorder = _calledFromRecorder
            };

            var status = ChromiumMessagingClient.SendWithResponse(startEventCatcherFunc)["message"].ToString();
            // A disconnected-port reply is tolerated, so the loop goes on polling instead of
            // ending with an exception.
            if (status != ChromiumMessagingClient.CompleteMessage &&
                status != ChromiumMessagingClient.PortDisconnectedMessage)
                throw new Exception(status);

            // Polling
            var checkResult = ChromiumMessagingClient.PollingSendWithResponse(
                () => new CheckForEventFunction(pipeName, 0, 0) { LCtrlPressed = LCtrlPressed }, 100, ct);
            // A null result means the token was cancelled during polling, and the empty object
            // from a complete reply raises no event. eventType must name an EventType member, or
            // Enum.Parse throws and that pipe's loop ends.
            if (checkResult != null && checkResult.HasValues)
            {
                // Send EventCatched
                CatchEventArgs args = new CatchEventArgs((EventType)Enum.Parse(
                    typeof(EventType), checkResult["eventType"].ToString()))
                {
                    // Each remaining field is optional, and a missing key leaves its property
                    // null.
                    URL = checkResult["url"]?.ToString(),
                    ElementId = checkResult["elementId"]?.ToString(),
                    ElementClass = checkResult["elementClass"]?.ToString(),
                    ElementName = checkResult["elementName"]?.ToString(),
                    FullHTML = checkResult["fullHtml"]?.ToString(),
                    XPathToElement = checkResult["xPathToElement"]?.ToString(),
                    AbsoluteXPathToElement = checkResult["absoluteXPathToElement"]?.ToString(),
                    Keys = checkResult["keys"]?.ToString()
                };

                // The pipe name is passed as sender so handlers can tell which pipe produced the
                // event.
                OnEventCatch?.Invoke(pipeName, args);
            }
        }
    }

    public static void Stop(BrowserType browserType)
    {
        foreach (var pipeName in new ChromiumPipesEnumerable(browserType))
        {
            // Stop requests run in the background and are not awaited, so Stop returns before any
            // extension confirms.
            _ = Task.Run(() => Stop(pipeName)).ContinueWith(t => LogManager.GetCurrentClassLogger().Error(t.Exception.GetBaseException(), $"Stopping event catching on {pipeName} failed."), TaskContinuationOptions.OnlyOnFaulted);
        }
    }

    [SuppressMessage("blocker code smell", "S2486:Generic exceptions should not be ignored",
        Justification = "<Pending>")]
    private static void Stop(string pipeName)
    {
        // A pipe that does not answer a ping within one second is skipped without error.
        if (!ChromiumMessagingClient.IsAvailable(pipeName))
        {
            return;
        }

        var stopEventCatcherFunc = new StopEventCatcherFunction(pipeName, 0, 0)
        {
            CalledFromRecorder = _calledFromRecorder
        };

        var status = ChromiumMessagingClient.SendWithResponse(stopEventCatcherFunc)["message"].ToString();
        if (status != ChromiumMessagingClient.CompleteMessage &&
            status != ChromiumMessagingClient.PortDisconnectedMessage)
            throw new Exception(status);
    }
}
