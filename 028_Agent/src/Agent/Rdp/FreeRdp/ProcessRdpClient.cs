using System.Diagnostics;
using Microsoft.Extensions.Logging;

namespace Agent.Rdp.FreeRdp;

/// <summary>
/// An RDP client program run as a child process: connected once the user's session appears, failed
/// when the program ends first (its exit code is the RDP error).
/// </summary>
public sealed class ProcessRdpClient : IRdpClient
{
    private readonly Func<RdpConnectionOptions, (ProcessStartInfo StartInfo, Action<Process> SendPassword)> _prepare;
    private readonly ISessionWaiter _sessionWaiter;
    private readonly ILogger _logger;

    public ProcessRdpClient(Func<RdpConnectionOptions, (ProcessStartInfo, Action<Process>)> prepare, ISessionWaiter sessionWaiter, ILogger logger)
    {
        _prepare = prepare;
        _sessionWaiter = sessionWaiter;
        _logger = logger;
    }

    public Process? Process { get; private set; }

    public async Task ConnectAsync(RdpConnectionOptions options, CancellationToken cancellationToken = default)
    {
        var (startInfo, sendPassword) = _prepare(options);
        startInfo.UseShellExecute = false;
        var process = Process.Start(startInfo) ?? throw new InvalidOperationException($"Unable to start {startInfo.FileName}.");
        Process = process;
        sendPassword(process);

        using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        var exited = process.WaitForExitAsync(cts.Token);
        var session = _sessionWaiter.WaitForSessionAsync(options.UserName, cts.Token);
        var first = await Task.WhenAny(exited, session).ConfigureAwait(false);
        cts.Cancel();

        if (first == exited && process.HasExited)
        {
            Process = null;
            throw new InvalidOperationException($"RDP client {startInfo.FileName} ended with code {process.ExitCode} before the session of {options.UserName.Name} appeared.");
        }

        // Cancellation (or a failed wait) leaves no client running.
        if (first.IsCanceled || first.IsFaulted)
        {
            await DisconnectAsync().ConfigureAwait(false);
            await first.ConfigureAwait(false);
        }

        _logger.LogInformation("RDP session of {User} is up (client process {ProcessId}).", options.UserName.Name, process.Id);
    }

    public async Task DisconnectAsync()
    {
        var process = Process;
        if (process is null)
        {
            return;
        }

        if (!process.HasExited)
        {
            process.Kill(entireProcessTree: true);
            await process.WaitForExitAsync().ConfigureAwait(false);
        }

        process.Dispose();
        Process = null;
    }
}
