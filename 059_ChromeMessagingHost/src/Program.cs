/*
 * Entry point. It picks the process helpers for Windows or Linux, makes sure an NLog config file
 * exists next to the executable and loads it, and then acts on the arguments. A register flag
 * registers the manifest, an unregister flag removes it, and otherwise the program runs as the
 * host. The browser is decided once, lazily, from the name of the executable's folder, and it
 * selects both the registrator and the host type.
 */
using System.Runtime.InteropServices;
using ChromeMessagingHost.CreateNlogConfig;
using ChromeMessagingHost.Enums;
using ChromeMessagingHost.Extensions;
using ChromeMessagingHost.Manifests.Registration;
using ChromeMessagingHost.Manifests.Serialization;
using ChromeMessagingHost.NativeMessagingCore;
using ChromeMessagingHost.NativeMessagingCore.Receivers;

using NLog;
using NLog.Config;

using ObsaNex.Helpers;

namespace ChromeMessagingHost;

internal class Program
{
    #region Private Static Fields
    private static readonly Lazy<ILogger> _loggerLazy = new( LogManager.GetCurrentClassLogger );

    /// <summary>
    /// The folder name is matched without regard to case; for example, a base directory ending in
    /// Chrome gives Browser.Chrome. Any other name gives Unknown, which BuildHost rejects with
    /// ArgumentOutOfRangeException.
    /// </summary>
    private static readonly Lazy<Browser> _currentBrowserLazy = new( () =>
    {
        DirectoryInfo dir = new( AppContext.BaseDirectory );
        string currentBrowser = dir.Name.ToLowerInvariant();
        return currentBrowser switch
        {
            "firefox" => Browser.Firefox,
            "chrome" => Browser.Chrome,
            "yandex" => Browser.Yandex,
            _ => Browser.Unknown,
        };
    } );

    #endregion Private Static Fields

    #region Private Static Properties
    private static ILogger Logger => _loggerLazy.Value;

    private static Browser CurrentBrowser => _currentBrowserLazy.Value;
    #endregion Private Static Properties

    #region Private Static Methods
    private static async Task Main( string[] args )
    {
        // The handler also runs when a receiver or the browser watcher calls Environment.Exit, so
        // Stopped is logged on those exits too.
        AppDomain.CurrentDomain.ProcessExit += CurrentDomain_ProcessExit;
        // On any OS other than Windows or Linux this throws PlatformNotSupportedException, before
        // logging has been set up.
        IProcessFunctions processFunctions = RuntimeInformation.IsOSPlatform( OSPlatform.Windows )
            ? new WindowsProcessFunctions()
            : RuntimeInformation.IsOSPlatform( OSPlatform.Linux )
                ? new LinuxProcessFunctions()
                : throw new PlatformNotSupportedException();
        // If the config file is missing, it is generated before it is loaded, so the load below
        // does not run against a missing file.
        string nlogConfigFilePath = Path.Combine( AppContext.BaseDirectory, "NLog.config" );
        if ( !File.Exists( nlogConfigFilePath ) )
        {
            CreateNLogFile.CreateFile( nlogConfigFilePath );
        }
        _ = LogManager.Setup().LoadConfigurationFromFile( nlogConfigFilePath );
        try
        {
            // Any of the four register flags triggers registration. The flag itself is not passed
            // on; args[1] is always the second value. If args[1] is missing, the exception is
            // logged as fatal and rethrown.
            if ( Array.Exists( args, x => x is "--register" or "--ffregister" or "--ghregister" or "--yaregister" ) )
            {
                GetManifestRegistrator().Register( Utils.AssemblyExecuteablePath(), args[1] );
                return;
            }
            // Any of the four unregister flags removes the registration, whatever else is in the
            // arguments.
            if ( Array.Exists( args, x => x is "--unregister" or "--ffunregister" or "--ghunregister" or "--yaunregister" ) )
            {
                GetManifestRegistrator().Unregister();
                return;
            }
            // Run inside the Native Messaging Host
            Host nativeHost = Host.BuildHost( GetClientMessageReceiver(), processFunctions, CurrentBrowser );
            await nativeHost.Listen();
        }
        catch ( Exception ex )
        {
            Logger.Fatal( ex );
            // Rethrown after logging, so the process still ends with the failure.
            throw;
        }
    }

    private static void CurrentDomain_ProcessExit( object? sender, EventArgs e )
    {
        Logger.Debug( "Stopped" );
    }

    private static IManifestRegistrator GetManifestRegistrator()
    {
        return new ManifestRegistratorFactory( new ManifestSerializerFactory(), CurrentBrowser ).GetRegistrator();
    }

    /// <summary>
    /// Windows uses the line-based receiver, and other platforms use the JSON-RPC receiver.
    /// </summary>
    private static IClientMessageReceiver GetClientMessageReceiver()
    {
        return OperatingSystem.IsWindows()
            ? new StringClientMessageReceiver()
            : new JsonRpcClientMessageReceiver();
    }

    #endregion Private Static Methods
}
