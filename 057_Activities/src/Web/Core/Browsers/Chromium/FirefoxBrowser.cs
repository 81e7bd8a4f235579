/*
 * Firefox variant of the browser wrapper, reusing the base class's tab lookup and named-pipe
 * messaging on a pipe whose default name includes the user name. An instance either launches a new
 * browser through Init, optionally navigating to a URL, or attaches to an existing tab found by
 * header, by URL or as the active tab. An attached instance keeps both the tab id and the pipe
 * that answered. Serialization into an identifier is not supported.
 */
using System.Diagnostics.CodeAnalysis;
using VALVINOR.Serialization;

namespace Web.Core.Browsers.Chromium;

public class FirefoxBrowser : ChromiumBrowser
{
    private const string BrowserNameConst = "Firefox";
    /// <summary>
    /// The user name suffix gives each user a separate base pipe name.
    /// </summary>
    internal static string DefaultPipeName { get; } = "firefoxMessagingPipe_" + UserName;

    /// <summary>
    /// Passed to Init as the argument for opening a private window.
    /// </summary>
    internal const string IncognitoArg = "-private-window";

    #region Attach

    public static async Task<FirefoxBrowser> AttachByTabHeaderAsync(string tabHeader, TimeSpan timeout, CancellationToken cancellationToken = default)
    {
        // The lookup returns the tab id together with the pipe it was found on, so the instance
        // talks to that pipe rather than assuming the default one.
        var (id, lastUsedPipe) =
            await GetTabIdByHeaderAsync(DefaultPipeName, BrowserNameConst, tabHeader, timeout, cancellationToken)
                .ConfigureAwait(false);

        return new FirefoxBrowser(id, lastUsedPipe);
    }

    internal static async Task<FirefoxBrowser> AttachByTabUrlAsync(
        string tabUrl,
        bool exactMatch,
        TimeSpan timeout,
        CancellationToken cancellationToken = default)
    {
        var (id, lastUsedPipe) =
            await GetTabIdByUrlAsync(DefaultPipeName, BrowserNameConst, tabUrl, exactMatch, timeout, cancellationToken)
                .ConfigureAwait(false);

        return new FirefoxBrowser(id, lastUsedPipe);
    }
    /// <summary>
    /// Synchronous wrappers that block on the async lookups, using the client's 15-second default
    /// timeout.
    /// </summary>
    [Obsolete("Use AttachByTabHeaderAsync")]
    [SuppressMessage("Usage", "VSTHRD002:Потенциально опасное синхронное блокирование задачи.", Justification = "<Ожидание>")]
    public static FirefoxBrowser AttachByTabHeader(string tabHeader) => AttachByTabHeaderAsync(tabHeader, TimeSpan.FromMilliseconds(ChromiumMessagingClient.DefaultTimeout), default).Result;

    [Obsolete("Use AttachByTabUrlAsync")]
    [SuppressMessage("Usage", "VSTHRD002:Потенциально опасное синхронное блокирование задачи.", Justification = "<Ожидание>")]
    internal static FirefoxBrowser AttachByTabUrl(string tabUrl, bool exactMatch) => AttachByTabUrlAsync(tabUrl, exactMatch, TimeSpan.FromMilliseconds(ChromiumMessagingClient.DefaultTimeout), default).Result;

    /// <summary>
    /// Attach to browser with active tab
    /// </summary>
    /// <returns></returns>
    public static FirefoxBrowser AttachToActiveTab()
    {
        // The active-tab lookup likewise returns the pipe that answered, which becomes
        // CurrentPipeName.
        var (id, pipeName) = GetActiveTabId(DefaultPipeName, BrowserNameConst);
        return new FirefoxBrowser(id, pipeName);
    }

    #endregion
    /// <inheritdoc />
    public override string BrowserName => BrowserNameConst;

    /// <summary>
    /// The process name differs by platform: firefox.exe on Windows and firefox elsewhere.
    /// </summary>
    public override string ProcessName => OperatingSystem.IsWindows() ? "firefox.exe" : "firefox";

    #region Constructors

    /// <summary>
    /// Creates instance of <see cref="FirefoxBrowser"/> class starting new browser instance
    /// </summary>
    public FirefoxBrowser()
        : this(null, default)
    { }

    /// <summary>
    /// Launches through the base Init with the default pipe and the private-window argument. A null
    /// launch argument string is passed through unchanged.
    /// </summary>
    public FirefoxBrowser(string? launchArguments, CancellationToken cancellationToken)
    {
        Init(DefaultPipeName, launchArguments, IncognitoArg, cancellationToken);
    }

    /// <summary>
    /// Creates instance of <see cref="FirefoxBrowser"/> class starting new browser instance and navigates to URL
    /// </summary>
    /// <param name="url">URL to start with</param>
    /// <param name="timeout_ms">Timeout in milliseconds to load URL</param>
    /// <param name="cancellationToken">cancellation token</param>
    public FirefoxBrowser(string url, int timeout_ms, CancellationToken cancellationToken)
        : this(null, url, timeout_ms, cancellationToken)
    { }

    /// <summary>
    /// Navigation runs only after the launching constructor has finished, with timeout_ms bounding
    /// the page load.
    /// </summary>
    public FirefoxBrowser(string launchArguments, string url, int timeout_ms, CancellationToken cancellationToken) : this(launchArguments, cancellationToken)
    {
        Navigate(url, timeout_ms);
    }

    #endregion Constructors

    #region Attach

    /// <summary>
    /// Creates instance of <see cref="FirefoxBrowser"/> class attached to an existing tab
    /// </summary>
    private FirefoxBrowser(int tabId, string pipeName)
    {
        // Attach constructors skip Init, so no browser process is started. The object only points
        // at the given tab and pipe.
        TabId = tabId;
        CurrentPipeName = pipeName;
    }

    /// <summary>
    /// Attaches on the default per-user pipe.
    /// </summary>
    private FirefoxBrowser(int tabId) : this(tabId, DefaultPipeName)
    {
    }
    #endregion

    /// <summary>
    /// Every GetIdentifier call throws, including ChromiumElement.GetIdentifier for elements of
    /// this browser.
    /// </summary>
    public override ISerializableIdentifier<ChromiumBrowser> GetIdentifier()
        => throw new NotSupportedException("Firefox does not support serialization.");
}
