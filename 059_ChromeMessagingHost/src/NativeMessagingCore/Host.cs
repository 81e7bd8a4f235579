/*
 * Runs the host process that sits between local pipe clients and the browser. A subclass for each
 * browser supplies the pipe name and the running-browser check. Listen loops forever: it creates a
 * named pipe server, waits for one client, hands the pipe to the message receiver, disposes the
 * pipe and starts again. In parallel, a watcher polls once a second and ends the process when the
 * browser is no longer reported as running. The pipe-creation code and the watcher share
 * _currentPipeName, which is used only in log text.
 */
using System.Diagnostics;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Security.Principal;

using ChromeMessagingHost.Enums;
using ChromeMessagingHost.Extensions;
using ChromeMessagingHost.HostImpl;
using ChromeMessagingHost.Properties;
using ChromeMessagingHost.NativeMessagingCore.Receivers;
using NLog;
using ObsaNex.Helpers;

namespace ChromeMessagingHost.NativeMessagingCore;

/// <summary>
/// Subclasses must supply DefaultPipeName, BrowserProcessName and IsBrowserRunning.
/// </summary>
public abstract class Host
{
    #region Protected Properties

    protected static NLog.Logger Logger { get; } = NLog.LogManager.GetCurrentClassLogger();
    #endregion Protected Properties

    /// <summary>
    /// On Windows this is the WindowsIdentity name; elsewhere it is Environment.UserName. Here it
    /// appears only in log messages.
    /// </summary>
    internal readonly string CurrentUserName;

    private readonly IClientMessageReceiver _messageReceiver;

    /// <summary>
    /// Holds the name of the pipe being served, or empty after a reset. CreatePipeConnection sets
    /// it, and the logging calls read it.
    /// </summary>
    private string _currentPipeName = string.Empty;


    #region Internal Methods
    internal abstract string BrowserProcessName { get; }
    internal abstract string DefaultPipeName { get; }

    /// <summary>
    /// Unknown and any other unlisted Browser value throw ArgumentOutOfRangeException.
    /// </summary>
    internal static Host BuildHost(
        IClientMessageReceiver? messageReceiver,
        IProcessFunctions? processFunctions,
        Browser browser )
    {
        return browser switch
        {
            Browser.Firefox => new FirefoxMessagingHost( messageReceiver, processFunctions ),
            Browser.Chrome => new HostImpl.ChromeMessagingHost( messageReceiver, processFunctions ),
            Browser.Yandex => new YandexMessagingHost( messageReceiver, processFunctions ),
            _ => throw new ArgumentOutOfRangeException( nameof( browser ), browser, $"Невозможно определить браузер: {browser}" ),
        };
    }

    protected abstract bool IsBrowserRunning();
    #endregion Internal Methods

    #region Protected Properties
    protected IProcessFunctions ProcessFunctions { get; }
    #endregion Protected Properties

    #region Public Constructors
    public Host( IClientMessageReceiver? messageReceiver, IProcessFunctions? processFunctions )
    {
        // The parameters are nullable in the signature, but a null for either one throws
        // ArgumentNullException here.
        ArgumentNullException.ThrowIfNull( messageReceiver, nameof( messageReceiver ) );
        ArgumentNullException.ThrowIfNull( processFunctions, nameof( processFunctions ) );
        _messageReceiver = messageReceiver;
        ProcessFunctions = processFunctions;
        CurrentUserName = RuntimeInformation.IsOSPlatform( OSPlatform.Windows )
            ? WindowsIdentity.GetCurrent().Name
            : Environment.UserName;
    }
    #endregion Public Constructors

    #region Public Methods
    /// <summary>
    /// Never returns normally, because the loop has no exit. The process ends through
    /// Environment.Exit, called by the browser watcher's continuation or by a receiver.
    /// </summary>
    public async Task Listen()
    {
        // On Windows, the parent and grandparent processes are only logged, as a diagnostic aid.
        if ( RuntimeInformation.IsOSPlatform( OSPlatform.Windows ) )
        {
            Process? parent = ProcessFunctions.GetParent( Process.GetCurrentProcess() );
            if ( parent == null )
            {
                Logger.Debug( $"- no parent" );
            }
            else
            {
                Logger.Debug( $"- parent is: " + parent.Id.ToString()
                    + " Parent proc name: " + parent.ProcessName
                    + " Parent Parent proc name: " + ProcessFunctions.GetParent( parent )?.Id.ToString() );

            }

        }

        // The watcher task is not awaited. When it completes, the continuation ends the whole
        // process with code 0. ContinueWith runs on any completion, including a fault.
        _ = WaitBrowserForClosingAsync().ContinueWith( _ =>
            {
                Environment.Exit( 0 );
            } );
        while ( true )
        {
            try
            {
                // A fresh server instance is created for each client, so clients are served one
                // after another on the same name.
                NamedPipeServerStream pipe = CreatePipeConnection();
                try
                {
                    await pipe.WaitForConnectionAsync();
                    Logger.Debug( $"PipeServerName: \"{_currentPipeName}\" Connection created" );
                    await _messageReceiver.ListenAsync( pipe );
                }
                finally
                {
                    // Disposing the pipe in finally frees its name before the next loop iteration
                    // creates the pipe again.
                    pipe.Dispose();
                }
            }
            catch ( IOException exc )
            {
                // A broken pipe, recognised by its exact message text, is treated as a normal
                // client disconnect and is not logged. Other IO errors are logged.
                if ( exc.Message != "Pipe is broken." )
                {
                    Logger.Error( exc, $"PipeServerName: \"{_currentPipeName}\"   UserName: \"{CurrentUserName}\"" );
                }
            }
            catch ( Exception exc )
            {
                Logger.Error( exc, $"PipeServerName: \"{_currentPipeName}\"   UserName: \"{CurrentUserName}\"" );
            }
        }
    }
    #endregion Public Methods

    #region Private Methods
    /// <summary>
    /// Tries up to ten names and returns the first pipe that can be created. For a DefaultPipeName
    /// of P, the order is P, P_2, P_3 and so on up to P_10. Any failure while creating a pipe moves
    /// on to the next name.
    /// </summary>
    private NamedPipeServerStream CreatePipeConnection()
    {
        // Cleared first, so that if every attempt fails the logs show an empty name rather than
        // the previous one.
        _currentPipeName = string.Empty;
        NamedPipeServerStream pipe;
        for ( int i = 1; i <= 10; i++ )  //count 10 tryings
        {
            string pipeName = DefaultPipeName + ( i > 1 ? $"_{i}" : "" );
            try
            {
                pipe = new NamedPipeServerStream( pipeName, PipeDirection.InOut );
                _currentPipeName = pipeName;
                return pipe;
            }
            catch ( Exception )
            {
            }
        }
        Logger.Fatal( "FATAL All pipes are busy" );

        // Throws a plain Exception; Listen catches it, logs it and loops again.
        throw new Exception( "FATAL All pipes are busy" );
    }

    #endregion Private Methods
    /// <summary>
    /// Polls IsBrowserRunning on a thread-pool task and completes as soon as a check returns false
    /// or throws. An exception counts as not running, because isRunning is still false when the
    /// break test runs.
    /// </summary>
    protected Task WaitBrowserForClosingAsync()
    {
        return Task.Run( async () =>
        {
            TimeSpan loopDelay = TimeSpan.FromSeconds( 1 );
            while ( true )
            {
                bool isRunning = false;
                // The delay starts before the check, so each round takes about one second
                // including the time the check itself takes.
                Task task = Task.Delay( loopDelay );
                try
                {
                    isRunning = IsBrowserRunning();
                }
                catch ( Exception exc )
                {
                    Logger.Error( exc, $"PipeServerName: \"{_currentPipeName}\"   UserName: \"{CurrentUserName}\"" );
                }
                if ( !isRunning ) break;

                await task; 
            }
            Logger.Debug( $"PipeServerName: \"{_currentPipeName}\"   UserName: \"{CurrentUserName}\" Host is closed" );
        } );
    }
}
