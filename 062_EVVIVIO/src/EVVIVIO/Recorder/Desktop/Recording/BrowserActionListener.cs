using System.Reactive.Linq;
using EVVIVIO.Recorder.Actions;
using EVVIVIO.Recorder.Actions.Listeners;
using OneOf;
using VALVINOR.Recorder;
using VALVINOR.XPath;
using Web.Core;
using Web.Core.Browsers.Chromium;

namespace EVVIVIO.Recorder.Desktop.Recording;

/// <summary>
/// Records the clicks and the text typed in Chrome through the extension's event catcher in recorder mode (WebAutomation);
/// the catcher runs while the actions are subscribed, and a failure arrives as a value.
/// </summary>
public sealed class BrowserActionListener : IActionListener
{
    public IObservable<OneOf<RecorderAction, Exception>> Actions => Observable
        .Using(() => ChromiumEventCatcher.StartSelector(calledFromRecorder: true, BrowserType.Chrome),
            selector => Observable.Create<CatchEventArgs>(async (observer, ct) =>
            {
                await foreach (var e in selector.Events.ReadAllAsync(ct))
                    observer.OnNext(e);
            }))
        // The extension reports text typed into an element with the text as its keys.
        .Where(e => e.EventType == EventType.ClickElement || e.EventType == EventType.TypeIntoElement && !string.IsNullOrEmpty(e.Keys))
        .Select(e => (OneOf<RecorderAction, Exception>)(e.EventType == EventType.ClickElement
            ? new ClickElementRecorderAction
            {
                RecorderMode = RecorderOrPickerMode.WebAutomation,
                XPathSettings = XPathSettings.TryParse(e.AbsoluteXPathToElement, out _),
                ClickType = Activities.Desktop.Core.MouseClickType.LeftClick,
            }
            : new TypeIntoElementRecorderAction
            {
                RecorderMode = RecorderOrPickerMode.WebAutomation,
                XPathSettings = XPathSettings.TryParse(e.AbsoluteXPathToElement, out _),
                Text = e.Keys,
            }))
        .Catch((Exception exception) => Observable.Return<OneOf<RecorderAction, Exception>>(exception));

    public void Dispose()
    {
    }

    /// <summary>
    /// The modes this app records in: the browser only.
    /// </summary>
    public sealed class Factory : IActionListenerFactory
    {
        public IEnumerable<RecorderOrPickerMode> GetRegisteredModes() => [RecorderOrPickerMode.WebAutomation];

        public IActionListener Create(RecorderOrPickerMode mode) => new BrowserActionListener();
    }
}
