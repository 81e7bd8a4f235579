using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using MasterStandIn;
using Xunit;

namespace AgentHost.Tests;

/// <summary>`AgentHostService run` as a process against the stand-in orchestrator's host hub.</summary>
public sealed class AgentHostServiceTests : IAsyncLifetime
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);
    private readonly string _dir = Directory.CreateTempSubdirectory("agenthost").FullName;
    private WebApplication _master = null!;
    private Uri _uri = null!;
    private HostState _state = null!;
    private Process? _host;

    public Task InitializeAsync() => StartMaster("--urls=http://127.0.0.1:0");

    private async Task StartMaster(string urls)
    {
        // agent-1 runs as the current user, who already has a session; agent-2's user has none.
        _master = StandInServer.Build(new[] { urls, "--AgentLogin=" + Environment.UserName });
        await _master.StartAsync();
        _uri = new Uri(_master.Urls.First() + "/");
        _state = _master.Services.GetRequiredService<HostState>();
    }

    public async Task DisposeAsync()
    {
        if (_host is { HasExited: false })
            _host.Kill(entireProcessTree: true);
        _host?.Dispose();
        await _master.DisposeAsync();
        Directory.Delete(_dir, recursive: true);
    }

    [Fact]
    public async Task Run_StartsAndStopsAgent_ReportsFailedStart_AnswersHeartBeat()
    {
        // The agent program writes its pid and arguments, then stays up.
        var script = Path.Combine(_dir, "agent.sh");
        var output = Path.Combine(_dir, "agent.out");
        File.WriteAllText(script, $"#!/bin/sh\necho $$ \"$@\" > {output}.tmp && mv {output}.tmp {output}\nsleep 60\n");
        File.SetUnixFileMode(script, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        _host = StartHost("machine-1", script);
        await Until(() => !_state.ClientInfo.IsEmpty && !_state.Versions.IsEmpty);

        using var api = await ApiClient();
        (await api.PostAsync("api/Agents/agent-1/start", null)).EnsureSuccessStatusCode();
        await Until(() => File.Exists(output));
        var words = File.ReadAllText(output).Trim().Split(' ');
        Assert.Equal(new[] { "connect", "-u", _uri.ToString(), "-a", "agent-1" }, words[1..]);
        Assert.True(Directory.Exists($"/proc/{words[0]}"));

        (await api.PostAsync("api/Agents/agent-1/stop", null)).EnsureSuccessStatusCode();
        await Until(() => !Directory.Exists($"/proc/{words[0]}"));

        // agent-2 needs an RDP logon; with no RDP server here xfreerdp fails and Master hears of it.
        (await api.PostAsync("api/Agents/agent-2/start", null)).EnsureSuccessStatusCode();
        await Until(() => _state.StartFailures.Contains("agent-2"));
        Assert.DoesNotContain("agent-1", _state.StartFailures);

        (await api.PostAsync("api/Hosts/heartbeat", null)).EnsureSuccessStatusCode();
        await Until(() => _state.HeartBeats > 0);
    }

    [Fact]
    public async Task Run_AfterMasterRestarts_ReconnectsWithANewToken()
    {
        // The restarted stand-in (with a new signing key) comes back on the same address, a port free now.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        await _master.DisposeAsync();
        await StartMaster($"--urls=http://127.0.0.1:{port}");
        _host = StartHost("machine-1", "/bin/true");
        // The host has ended its start (a Master lost before that ends the host) once it answers a heartbeat.
        await Until(() => !_state.ClientInfo.IsEmpty);
        using (var first = await ApiClient())
            (await first.PostAsync("api/Hosts/heartbeat", null)).EnsureSuccessStatusCode();
        await Until(() => _state.HeartBeats > 0);

        await _master.DisposeAsync();
        await StartMaster($"--urls=http://127.0.0.1:{port}");

        // Master's heartbeat reaches only connected hosts; the host answers it once it is back.
        using var api = await ApiClient();
        var watch = Stopwatch.StartNew();
        while (_state.HeartBeats == 0)
        {
            Assert.True(watch.Elapsed < Wait, "The host did not reconnect.");
            (await api.PostAsync("api/Hosts/heartbeat", null)).EnsureSuccessStatusCode();
            await Task.Delay(500);
        }
    }

    [Fact]
    public async Task Run_WithUnknownMachineId_ExitsWithCode1()
    {
        _host = StartHost("unknown-machine", "/bin/true");
        using var timeout = new CancellationTokenSource(Wait);
        await _host.WaitForExitAsync(timeout.Token);
        Assert.Equal(1, _host.ExitCode);
    }

    [Fact]
    public async Task Install_TakesTheInstallBranch_WhichHasNoServiceControlOffWindows()
    {
        _host = StartHost("machine-1", "/bin/true", "install");
        var errors = _host.StandardError.ReadToEndAsync();
        using var timeout = new CancellationTokenSource(Wait);
        await _host.WaitForExitAsync(timeout.Token);
        Assert.Contains(nameof(PlatformNotSupportedException), await errors);
        Assert.True(_state.ClientInfo.IsEmpty);
    }

    private Process StartHost(string machineId, string agentPath, string verb = "run")
    {
        var start = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = verb != "run" };
        foreach (var a in new[] { Path.Combine(AppContext.BaseDirectory, "AgentHostService.dll"), verb,
                     "--machine-id", machineId, "--master-url", _uri.ToString(), "--agent-path", agentPath })
            start.ArgumentList.Add(a);
        var process = Process.Start(start)!;
        process.OutputDataReceived += (_, e) => Console.WriteLine(e.Data);
        process.BeginOutputReadLine();
        return process;
    }

    private async Task<HttpClient> ApiClient()
    {
        var client = new HttpClient { BaseAddress = _uri };
        var token = await (await client.PostAsJsonAsync("api/token", new { username = "admin", password = "admin" }))
            .Content.ReadFromJsonAsync<JsonElement>();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token.GetProperty("access_token").GetString());
        return client;
    }

    private static async Task Until(Func<bool> condition)
    {
        var watch = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(watch.Elapsed < Wait, "Timed out waiting for the agent host.");
            await Task.Delay(100);
        }
    }
}
