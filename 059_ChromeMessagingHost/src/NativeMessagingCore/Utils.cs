/*
 * Helpers for paths and for reply text in the format the clients receive.
 */
using ChromeMessagingHost.Extensions;

namespace ChromeMessagingHost.NativeMessagingCore;

internal static class Utils
{
    #region Private Static Properties
    private static NLog.Logger Logger { get; } = NLog.LogManager.GetCurrentClassLogger();
    #endregion Private Static Properties

    #region Public Static Methods
    /// <summary>
    /// Returns the process working directory, which need not be the folder the assembly was loaded
    /// from.
    /// </summary>
    public static string AssemblyLoadDirectory()
    {
        return Directory.GetCurrentDirectory();
    }

    /// <summary>
    /// Возвращает путь до текущей сборки.
    /// </summary>
    public static string AssemblyExecuteablePath()
    {
        // Environment.ProcessPath can be null. In that case the path is rebuilt from the base
        // directory and the assembly name, with .exe added on Windows, for example base/name.exe.
        string? executeableProcessPath = Environment.ProcessPath;
        if ( executeableProcessPath is null )
        {
            string assemblyExeFileName = typeof( Utils ).Assembly.GetName().Name!;
            if ( OperatingSystem.IsWindows() )
            {
                assemblyExeFileName += ".exe";
            }
            executeableProcessPath = Path.Combine( AppContext.BaseDirectory, assemblyExeFileName );
        }

        return executeableProcessPath;
    }

    public static string GetMessageFormat( string message )
    {
        // Builds a JavaScript-style literal with an unquoted key and single quotes; for example,
        // pong gives {message: 'pong'}. The message is inserted unchanged.
        return "{message: '" + message + "'}";
    }
    #endregion Public Static Methods
}
