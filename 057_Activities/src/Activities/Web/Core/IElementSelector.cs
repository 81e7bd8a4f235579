using System;
using System.Threading.Channels;
using Web.Core;

namespace Activities.Web.Core;

/// <summary>
/// A running element picker: the events it catches in the browser, until stopped.
/// </summary>
public interface IWebElementSelector : IDisposable
{
    ChannelReader<CatchEventArgs> Events { get; }

    void Stop();
}

/// <summary>
/// A picker that is created first and then started for one browser.
/// </summary>
public interface IElementSelector : IWebElementSelector
{
    void Start(bool calledFromRecorder, BrowserType browserType);
}
