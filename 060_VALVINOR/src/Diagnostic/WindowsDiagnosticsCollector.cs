using System.Diagnostics;
using System.IO;
using System.Runtime.Versioning;

namespace VALVINOR.Diagnostic;

[SupportedOSPlatform("windows")]
public sealed class WindowsDiagnosticsCollector : DiagnosticsCollectorBase, IDiagnosticsCollector
{
    /// <summary>
    /// Number of newest event log entries taken.
    /// </summary>
    private static int EventLogCount => 100;

    public override void CollectDiagnostics(DiagnosticSaver saver)
    {
        base.CollectDiagnostics(saver);

        RunCommand("Get-Service | Format-Table -AutoSize Status, StartType, Name, DisplayName",
            Path.Combine(TempFilePath, "Services.log"));

        RunCommand($"Get-WinEvent -LogName Application -MaxEvents {EventLogCount} | Format-List TimeCreated, ProviderName, Id, LevelDisplayName, Message",
            Path.Combine(TempFilePath, "EventLog.log"));

        RunCommand("netstat -aon",
            Path.Combine(TempFilePath, "NetworkState.log"));

        RunCommand("route print",
            Path.Combine(TempFilePath, "NetworkRoute.log"));

        RunCommand("Get-CimInstance Win32_Processor | Format-List *",
            Path.Combine(TempFilePath, "Processor.log"));

        RunCommand("Get-CimInstance Win32_ComputerSystem | Format-List *",
            Path.Combine(TempFilePath, "ComputerSystem.log"));

        RunCommand("Get-CimInstance Win32_OperatingSystem | Format-List *",
            Path.Combine(TempFilePath, "OperatingSystem.log"));
    }

    /// <summary>
    /// Runs the command in Windows PowerShell and writes its standard output to the file.
    /// </summary>
    private void RunCommand(string command, string outputFile)
    {
        var processInfo = new ProcessStartInfo("powershell.exe")
        {
            RedirectStandardOutput = true,
            UseShellExecute = false,
            CreateNoWindow = true,
        };
        processInfo.ArgumentList.Add("-NoProfile");
        processInfo.ArgumentList.Add("-NonInteractive");
        processInfo.ArgumentList.Add("-Command");
        processInfo.ArgumentList.Add(command);

        using var process = Process.Start(processInfo);
        using var output = process!.StandardOutput;
        FileSystem.File.WriteAllText(outputFile, output.ReadToEnd());
    }
}
