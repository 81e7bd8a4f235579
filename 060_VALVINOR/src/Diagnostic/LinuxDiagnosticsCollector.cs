/*
 * Adds Linux-specific output to the common diagnostics. After the shared collection, it runs a
 * fixed set of shell commands for services, the system journal, network state, processor and OS
 * release. Each command's standard output is saved as a log file in the temporary folder the base
 * class already registered with the saver.
 */
using System.Diagnostics;
using System.IO;
using System.Runtime.Versioning;

namespace VALVINOR.Diagnostic;

[SupportedOSPlatform("linux")]
public sealed class LinuxDiagnosticsCollector : DiagnosticsCollectorBase, IDiagnosticsCollector
{
    /// <summary>
    /// Number of most recent journal lines requested from journalctl.
    /// </summary>
    private static int EventLogCount => 100;

    public override void CollectDiagnostics(DiagnosticSaver saver)
    {
        // Runs first so the common logs and all folder registrations, including the temporary
        // folder these outputs go into, are in place.
        base.CollectDiagnostics(saver);

        RunCommand("systemctl list-units --type=service",
            Path.Combine(TempFilePath, "Services.log"));

        RunCommand("systemctl status",
            Path.Combine(TempFilePath, "Services-tree.log"));

        RunCommand($"journalctl --full --pager-end --lines {EventLogCount}",
            Path.Combine(TempFilePath, "JournalCtl.log"));

        // Two commands run in one shell, so both outputs are joined in a single file.
        RunCommand("ss -tuln; netstat -aon",
            Path.Combine(TempFilePath, "NetworkState.log"));

        RunCommand("ip tcp_metrics",
            Path.Combine(TempFilePath, "NetworkTCPMetrics.log"));

        RunCommand("ip route",
            Path.Combine(TempFilePath, "NetworkRoute.log"));

        RunCommand("lscpu",
            Path.Combine(TempFilePath, "Processor.log"));

        RunCommand("cat /proc/cpuinfo",
            Path.Combine(TempFilePath, "ComputerSystem.log"));

        RunCommand("cat /etc/lsb-release",
            Path.Combine(TempFilePath, "OperatingSystem.log"));
    }

    /// <summary>
    /// Runs the text through "bash -c" and saves only standard output; standard error is not
    /// redirected. ReadToEnd waits until the command closes its output, so each file is complete
    /// before the next command starts.
    /// </summary>
    private void RunCommand(string command, string outputFile)
    {
        var processInfo = new ProcessStartInfo("bash", "-c \"" + command + "\"")
        {
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };

        using var process = Process.Start(processInfo);
        using var output = process!.StandardOutput;
        FileSystem.File.WriteAllText(outputFile, output.ReadToEnd());
    }
}
