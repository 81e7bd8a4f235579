using System.Diagnostics;
using System.IO.Compression;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Agent.Core;
using Agent.Helpers;
using MasterStandIn;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Robot.Core.SerializationTypes;
using Splat;
using VALVINOR;
using VALVINOR.Core.Base;
using VALVINOR.Logic;
using Xunit;

namespace AgentHost.Tests;

/// <summary>
/// 058's agent joined as MainWindowViewModel's Connect joins it (the factory takes the address and the agent id, then
/// the Transporter connects) to the stand-in's agentHub; the test plays Master through the stand-in's routes.
/// </summary>
public sealed class AgentTests : IAsyncLifetime
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);
    private readonly AgentConnectionFactory _factory = new();
    private Transporter _transporter = null!;
    private WebApplication _master = null!;
    private AgentState _state = null!;
    private HttpClient _api = null!;

    static AgentTests()
    {
        // The robot unpacks Master's projects under LocalApplicationData; App registers the file system.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("agent-appdata").FullName);
        Locator.CurrentMutable.RegisterFileSystem();
    }

    public async Task InitializeAsync()
    {
        _master = StandInServer.Build(new[] { "--urls=http://127.0.0.1:0" });
        await _master.StartAsync();
        _state = _master.Services.GetRequiredService<AgentState>();
        _api = new HttpClient { BaseAddress = new Uri(_master.Urls.First() + "/") };
        var token = await (await _api.PostAsJsonAsync("api/token", new { username = "admin", password = "admin" }))
            .Content.ReadFromJsonAsync<JsonElement>();
        _api.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token.GetProperty("access_token").GetString());

        _transporter = new Transporter(_factory);
        _factory.SetConnectionUrl(_master.Urls.First());
        _factory.SetAgentUid("agent-1");
        await _transporter.ConnectMasterAsync(CancellationToken.None);
        Assert.Equal(HubConnectionState.Connected, _transporter.ConnectionStatus);
    }

    public async Task DisposeAsync()
    {
        await _transporter.DisconnectMasterAsync();
        _api.Dispose();
        await _master.DisposeAsync();
    }

    [Fact]
    public async Task Job_ThatSucceeds_SendsItsOutputParameterBackInRobotFinished()
    {
        var script = new ScriptBuilder()
            .WithScriptParameter("name", typeof(string))
            .WithScriptParameter("greeting", typeof(string))
            .WithStep<Assign>().WithPropertyExpression(nameof(Assign.Value), "\"Hello, \" + name").WithPropertyExpression(nameof(Assign.To), "greeting")
            .Build();

        Assert.Equal(bool.TrueString, await Request(script, "{\"name\": \"Ann\"}"));

        var parameters = JsonConvert.DeserializeObject<FinishedScriptParameters>(await Report("RobotFinished"))!.ScriptParameters;
        Assert.Equal("Hello, Ann", parameters.Single(p => p.Name == "greeting").Value);
        Assert.Equal("RobotStarted", _state.Reports.First().Report);
        Assert.False(_transporter.IsRobotRunning);
    }

    [Fact]
    public async Task Job_WhoseStepThrows_IsReportedAsRobotFailed_AndEnds()
    {
        var script = new ScriptBuilder()
            .WithStep<ThrowException>().WithOption(0).WithPropertyValue(nameof(ThrowException.Text), "boom")
            .Build();

        Assert.Equal(bool.TrueString, await Request(script, null));

        Assert.StartsWith("boom: ", await Report("RobotFailed"));
        Assert.False(_transporter.IsRobotRunning);
        Assert.DoesNotContain(_state.Reports, r => r.Report == "RobotFinished");
    }

    [Fact]
    public async Task ShortJobs_AreReportedStartedBeforeFinished()
    {
        // A robot without steps ends at once, on the thread pool, while 038 is still returning from scheduling it.
        for (var i = 0; i < 20; i++)
        {
            _state.Reports.Clear();
            Assert.Equal(bool.TrueString, await Request(new ScriptBuilder().Build(), null));
            await Report("RobotFinished");
            Assert.Equal(new[] { "RobotStarted", "RobotFinished" }, _state.Reports.Select(r => r.Report).Where(r => r != "RobotLog"));
            Assert.False(_transporter.IsRobotRunning);
        }
    }

    [Fact]
    public async Task StopRobot_StopsOnlyABusyRobot()
    {
        // No robot runs yet: the stop changes nothing and reports nothing.
        (await _api.PostAsync("api/Agents/agent-1/stopRobot", null)).EnsureSuccessStatusCode();
        Assert.Equal(bool.TrueString, await Request(new ScriptBuilder().Sleep(30).Build(), null));
        await Report("RobotStarted");

        (await _api.PostAsync("api/Agents/agent-1/stopRobot", null)).EnsureSuccessStatusCode();

        await Report("RobotStopped");
        Assert.Equal(new[] { "RobotStarted", "RobotStopped" }, _state.Reports.Select(r => r.Report).Where(r => r != "RobotLog"));
        Assert.False(_transporter.IsRobotRunning);
    }

    [Fact]
    public void LogAdapter_PassesTheExceptionToNLog()
    {
        var factory = new NLog.LogFactory();
        var config = new NLog.Config.LoggingConfiguration(factory);
        var target = new NLog.Targets.MemoryTarget { Layout = "${message}|${exception:format=message}" };
        config.AddRuleForAllLevels(target);
        factory.Configuration = config;
        var adapter = new Agent.Logging.LogAdapter(factory.GetLogger("agent"));

        Microsoft.Extensions.Logging.LoggerExtensions.LogError(adapter, new InvalidOperationException("boom"), "Job failed");

        Assert.Equal("Job failed|boom", target.Logs.Single());
    }

    /// <summary>Sends agent-1 a job (RequestKind.NewRobotParams): the script as a project archive, Base64.</summary>
    private async Task<string> Request(Script script, string? parameters)
    {
        var dir = Directory.CreateTempSubdirectory("agent-job").FullName;
        RobotProject.Save(script, dir);
        using var zip = new MemoryStream();
        ZipFile.CreateFromDirectory(dir, zip);
        Directory.Delete(dir, true);

        var job = JsonConvert.SerializeObject(new
        {
            Project = Convert.ToBase64String(zip.ToArray()), EntryPoint = "Main.evvivio", Parameters = parameters
        });
        var response = await _api.PostAsync("api/Agents/agent-1/request/1", new StringContent(job));
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadAsStringAsync();
    }

    /// <summary>Waits for agent-1's report of this kind and gives its text.</summary>
    private async Task<string?> Report(string report)
    {
        var watch = Stopwatch.StartNew();
        while (true)
        {
            if (_state.Reports.FirstOrDefault(r => r.AgentId == "agent-1" && r.Report == report) is { Report: not null } found)
                return found.Text;
            Assert.True(watch.Elapsed < Wait, $"No {report}; reports: {string.Join(", ", _state.Reports)}");
            await Task.Delay(100);
        }
    }
}
