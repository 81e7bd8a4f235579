/*
 * Holds what all platforms collect into the diagnostics archive. A static constructor fixes two
 * sets of paths once: the folders on this machine to read from, and the relative folder names they
 * get inside the archive. CollectDiagnostics registers log, configuration and license folders with
 * the saver. It then writes process, network and file listing logs into a per-instance temporary
 * folder, which is registered as well. Platform subclasses call it first and then add their own
 * files to that temporary folder.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Runtime.Versioning;

namespace VALVINOR.Diagnostic;

public class DiagnosticsCollectorBase : IDiagnosticsCollector
{
    /// <summary>
    /// Runs once per process. Machine paths sit under the local application data folder. Archive
    /// paths join "Logs" or "Configs" with a subfolder name, e.g. "Logs" + "EVVIVIO Robot".
    /// </summary>
    static DiagnosticsCollectorBase()
    {
        // The application's base directory; its configuration and JSON files are archived and its
        // full file list is logged.
        EvvivioStudioFolder = AppDomain.CurrentDomain.BaseDirectory;

        var localAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        EvvivioLocalFolder = Path.Combine(localAppDataFolder, "EVVIVIO");
        EvvivioAgentLocalFolder = Path.Combine(localAppDataFolder, "EVVIVIO_Robotics");

        EvvivioLogsAgentHostServiceFolder = Path.Combine(EvvivioLocalFolder, "AgentHostService");
        EvvivioLogsAgentFolder = Path.Combine(EvvivioLocalFolder, "EVVIVIO Agent");
        EvvivioLogsRobotFolder = Path.Combine(EvvivioLocalFolder, "EVVIVIO Robot");
        EvvivioLogsStudioFolder = Path.Combine(EvvivioLocalFolder, "EVVIVIO Studio");
        EvvivioLocalBrowserExtensionsFolder = Path.Combine(EvvivioLocalFolder, "BrowserExtensions");
        EvvivioLocalWebDriverFolder = Path.Combine(EvvivioLocalFolder, "WebDriver");

        CollectLogsAgentHostServiceFolder = Path.Combine(CollectLogsFolder, "AgentHostService");
        CollectLogsAgentFolder = Path.Combine(CollectLogsFolder, "EVVIVIO Agent");
        CollectLogsRobotFolder = Path.Combine(CollectLogsFolder, "EVVIVIO Robot");
        CollectLogsStudioFolder = Path.Combine(CollectLogsFolder, "EVVIVIO Studio");
        CollectLocalBrowserExtensionsFolder = Path.Combine(CollectLogsFolder, "BrowserExtensions");

        CollectSettingsAgentFolder = Path.Combine(CollectConfigsFolder, "Local Agent");
        CollectSettingsStudioFolderX64 = Path.Combine(CollectConfigsFolder, "Studio");
        CollectSettingsStudioFolderX32 = Path.Combine(CollectConfigsFolder, "Studio (x86)");
    }

    /// <summary>
    /// Each instance gets a new, uniquely named temporary folder with the prefix "logs_". All
    /// generated logs for that run are written there.
    /// </summary>
    private DiagnosticsCollectorBase(IFileSystem fileSystem)
    {
        ArgumentNullException.ThrowIfNull(fileSystem);

        FileSystem = fileSystem;
        TempFilePath = fileSystem.Directory.CreateTempSubdirectory("logs_").FullName;
    }

    /// <summary>
    /// The only constructor outside code can reach; it always uses the real file system.
    /// </summary>
    internal DiagnosticsCollectorBase() : this(new FileSystem())
    {
    }

    /// <summary>
    /// Used for every read and write the collector does, including the generated logs.
    /// </summary>
    internal IFileSystem FileSystem { get; }
    internal string TempFilePath { get; }

    /// <summary>
    /// Each log folder contributes at most its three most recently written .txt files.
    /// </summary>
    protected static int LastLogFilesCount => 3;

    protected static string EvvivioStudioFolder { get; }

    protected static string EvvivioLocalFolder { get; }
    protected static string EvvivioAgentLocalFolder { get; }

    protected static string EvvivioLogsAgentHostServiceFolder { get; }
    protected static string EvvivioLogsAgentFolder { get; }
    protected static string EvvivioLogsRobotFolder { get; }
    protected static string EvvivioLogsStudioFolder { get; }
    protected static string EvvivioLocalBrowserExtensionsFolder { get; }

    protected static string EvvivioLocalWebDriverFolder { get; }

    protected static string CollectLogsAgentHostServiceFolder { get; }
    protected static string CollectLogsAgentFolder { get; }
    protected static string CollectLogsRobotFolder { get; }
    protected static string CollectLogsStudioFolder { get; }
    protected static string CollectLocalBrowserExtensionsFolder { get; }

    /// <summary>
    /// Top-level folder names inside the archive; the static constructor joins them with the
    /// subfolder names.
    /// </summary>
    private static string CollectLogsFolder => "Logs";
    private static string CollectConfigsFolder => "Configs";

    protected static string CollectSettingsAgentFolder { get; }
    protected static string CollectSettingsStudioFolderX64 { get; }
    protected static string CollectSettingsStudioFolderX32 { get; }

    /// <summary>
    /// AddDirectory calls only record what to read, so the temporary folder can be registered
    /// before its logs exist; they are read when the saver builds the archive.
    /// </summary>
    public virtual void CollectDiagnostics(DiagnosticSaver saver)
    {
        // Logs
        saver.AddDirectory(EvvivioLogsAgentHostServiceFolder, CollectLogsAgentHostServiceFolder, "*.txt", LastLogFilesCount);
        saver.AddDirectory(EvvivioLogsAgentFolder, CollectLogsAgentFolder, "*.txt", LastLogFilesCount);
        saver.AddDirectory(EvvivioLogsRobotFolder, CollectLogsRobotFolder, "*.txt", LastLogFilesCount);
        saver.AddDirectory(EvvivioLogsStudioFolder, CollectLogsStudioFolder, "*.txt", LastLogFilesCount);
        saver.AddDirectory(EvvivioLocalBrowserExtensionsFolder, CollectLocalBrowserExtensionsFolder, "*.txt", LastLogFilesCount);

        // Configs
        saver.AddDirectory(EvvivioStudioFolder, CollectSettingsStudioFolderX64, "*.config");
        // Configuration and JSON files both go to "Configs\Studio", keeping any subfolder path
        // relative to the application folder.
        saver.AddDirectory(EvvivioStudioFolder, CollectSettingsStudioFolderX64, "*.json");

        saver.AddDirectory(EvvivioAgentLocalFolder, CollectSettingsAgentFolder, "*.config");

        // The mask here is an exact file name, but the search still covers all subfolders, so a
        // nested copy also ends up in the archive, e.g. as "sub\license.lic". The empty
        // destination puts these entries at the archive root.
        saver.AddDirectory(EvvivioLocalFolder, "", "license.lic");
        saver.AddDirectory(EvvivioLocalFolder, "", "mastercredentials.json");

        // Recreates the temporary folder if it was removed after construction, because the
        // CreateText calls below need it to exist.
        if (!FileSystem.Directory.Exists(TempFilePath))
        {
            FileSystem.Directory.CreateDirectory(TempFilePath);
        }

        // All files in the temporary folder go to the archive root, e.g. "Process.log".
        saver.AddDirectory(TempFilePath);

        CollectProcessesInformation(Path.Combine(TempFilePath, "Process.log"));
        CollectNetworkInterfacesInfo(Path.Combine(TempFilePath, "NetworkInformation.log"));

        var studioFilePath = Path.Combine(TempFilePath, "EVVIVIO Studio files.log");
        // Lists every file under the application folder, so the archive records what was installed
        // even where file contents are not included.
        CollectFilesInfoFromDirectory(EvvivioStudioFolder, studioFilePath);
        
        var webDriverFilePath = Path.Combine(TempFilePath, "Local WebDrivers files.log");
        CollectFilesInfoFromDirectory(EvvivioLocalWebDriverFolder, webDriverFilePath);
    }

    /// <summary>
    /// Writes one block per unicast address, each ending with a blank line. The interface name
    /// repeats in every block, so an interface with two addresses produces two blocks.
    /// </summary>
    private void CollectNetworkInterfacesInfo(string path)
    {
        var networkInterfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();

        using var streamWriter = FileSystem.File.CreateText(path);

        foreach (var networkInterface in networkInterfaces)
        {
            var ipProperties = networkInterface.GetIPProperties();

            foreach (var ipAddressInfo in ipProperties.UnicastAddresses)
            {
                streamWriter.WriteLine("IPAddress         : " + ipAddressInfo.Address?.ToString());
                streamWriter.WriteLine("InterfaceAlias    : " + networkInterface.Name);
                streamWriter.WriteLine("AddressFamily     : " + ipAddressInfo.Address.AddressFamily);
                streamWriter.WriteLine("PrefixLength      : " + ipAddressInfo.PrefixLength);

                // The origin, state and lifetime fields are written only on Windows; on other
                // systems each block has just the four common lines.
                if (OperatingSystem.IsWindows())
                {
                    streamWriter.WriteLine("PrefixOrigin      : " + ipAddressInfo.PrefixOrigin);
                    streamWriter.WriteLine("SuffixOrigin      : " + ipAddressInfo.SuffixOrigin);
                    streamWriter.WriteLine("AddressState      : " + ipAddressInfo.DuplicateAddressDetectionState);
                    streamWriter.WriteLine("ValidLifetime     : " + ipAddressInfo.AddressValidLifetime);
                    streamWriter.WriteLine("PreferredLifetime : " + ipAddressInfo.AddressPreferredLifetime);
                    streamWriter.WriteLine("IsTransient       : " + ipAddressInfo.IsTransient);
                }

                streamWriter.WriteLine();
            }
        }
    }

    /// <summary>
    /// Writes a pipe-separated table with one line per process. Memory columns are in KiB using
    /// integer division, e.g. 1,049,600 bytes gives 1025. CPU time is written as a TimeSpan string.
    /// </summary>
    private void CollectProcessesInformation(string path)
    {
        var processes = System.Diagnostics.Process.GetProcesses();

        using var streamWriter = FileSystem.File.CreateText(path);

        streamWriter.WriteLine("ProcessName | Handles | NPM(K) | PM(K) | WS(K) | CPU(s) | Id | SI ");

        foreach (var process in processes)
        {
            // Reading details of a process that has exited or is not accessible can throw. That
            // process gets an error line with the exception message instead, and the loop
            // continues.
            try
            {
                string processName = process.ProcessName;
                int handles = process.HandleCount;
                long npm = process.NonpagedSystemMemorySize64 / 1024;
                long pm = process.PrivateMemorySize64 / 1024;
                long ws = process.WorkingSet64 / 1024;
                string cpu = process.TotalProcessorTime.ToString();
                int id = process.Id;
                int si = process.SessionId;

                streamWriter.WriteLine($"{processName} | {handles} | {npm} | {pm} | {ws} | {cpu} | {id} | {si}");
            }
            catch (Exception e)
            {
                streamWriter.WriteLine(process.ProcessName + " | Ошибка: " + e.Message);
            }
        }
    }

    /// <summary>
    /// A missing directory creates no log file, so that listing is simply absent from the archive.
    /// </summary>
    private void CollectFilesInfoFromDirectory(string directory, string logFileName)
    {
        if (!FileSystem.Directory.Exists(directory))
        {
            return;
        }

        var files = FileSystem.Directory.GetFiles(directory, "*", SearchOption.AllDirectories);

        using var streamWriter = FileSystem.File.CreateText(logFileName);

        foreach (var file in files)
        {
            try
            {
                var fileInfo = FileSystem.FileInfo.New(file);
                // FileVersion is null for files without version information, which leaves the last
                // column empty.
                var fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(file);

                var logEntry =
                    $"{fileInfo.FullName} | {fileInfo.CreationTime:dd.MM.yyyy HH:mm:ss} | {fileInfo.LastWriteTime:dd.MM.yyyy HH:mm:ss} | {fileVersionInfo.FileVersion}";

                streamWriter.WriteLine(logEntry);
            }
            catch (Exception ex)
            {
                streamWriter.WriteLine($"Ошибка при обработке файла {file}: {ex.Message}");
            }
        }
    }
}
