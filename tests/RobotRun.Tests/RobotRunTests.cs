using System.Diagnostics;
using System.IO.Compression;
using Activities.Web;
using Newtonsoft.Json;
using Robot.Core;
using Robot.Core.Impl.SerializationTypes;
using Robot.Core.SerializationTypes;
using VALVINOR;
using VALVINOR.BaseActivities;
using VALVINOR.Core;
using VALVINOR.Core.Base;
using VALVINOR.Logic;
using VALVINOR.Logic.Savers;
using Web.Core;
using Xunit;

namespace RobotRun.Tests;

/// <summary>
/// Projects are written with ScriptBuilder/FileSaver and run through RobotCoreExecutor the way the
/// Runner starts a task: entry point from the project file, then StartAsync.
/// </summary>
public sealed class RobotRunTests : IDisposable
{
    // LocalApplicationData (where the robot unpacks projects) is redirected before Robot.Core
    // first reads it.
    private static readonly string LocalAppData = CreateLocalAppData();

    private readonly string _dir = Directory.CreateTempSubdirectory("robot-run").FullName;
    private readonly RobotCoreExecutor _robot = new();
    private readonly List<string> _log = new();
    private readonly List<string> _output = new();
    private readonly List<string> _errors = new();

    public RobotRunTests()
    {
        Assert.True(Directory.Exists(LocalAppData));
        _robot.ConnectionLog += (_, e) => _log.Add(e.Message);
        _robot.OutputDataReceived += (_, line) => _output.Add(line);
        _robot.ErrorDataReceived += (_, line) => _errors.Add(line);
    }

    public void Dispose() => Directory.Delete(_dir, true);

    private static string CreateLocalAppData()
    {
        var path = Directory.CreateTempSubdirectory("robot-run-appdata").FullName;
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", path);
        return path;
    }

    [Fact]
    public async Task ZippedProjectRunsWithBranchesLoopTryCatchParameterAndCalledScript()
    {
        var second = new ScriptBuilder()
            .WithScriptParameter("who", typeof(string))
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "\"second got \" + who")
            .Build();
        var main = new ScriptBuilder()
            .WithScriptParameterExpression<int>("count", "2")
            .WithScriptVariables("total", typeof(int))
            .WithScriptVariables("caught", typeof(string))
            .For(1, "count").WithPropertyExpression(nameof(LoopFor.Index), "i")
                .Do(b => b.WithStep<RandomValue>().WithOption(0)
                    .WithPropertyExpression(nameof(RandomValue.MinValue), "total + i")
                    .WithPropertyExpression(nameof(RandomValue.MaxValue), "total + i + 1")
                    .WithPropertyExpression(nameof(RandomValue.ValueI), "total"))
            .If("total > 5")
                .Do(b => b.WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "\"big \" + total"))
                .ElseDo(b => b.WithStep<WriteLog>().WithPropertyValue(nameof(WriteLog.Text), "small"))
            .Try()
                .Do(b => b.WithStep<ThrowException>().WithOption(0).WithPropertyValue(nameof(ThrowException.Text), "oops"))
                .WithPropertyExpression(nameof(Catch.Message), "caught")
            .WithStep<ExecuteScript>()
                .WithPropertyValue(nameof(ExecuteScript.FilePath), "Second.evvivio")
                .WithPropertyValue(nameof(ExecuteScript.Parameters), new ExpressionArguments(new[] { new ArgumentItem { ArgumentName = "who", Expression = "caught" } }))
            .Build();
        var project = WriteProject(("Main.evvivio", main), ("Second.evvivio", second));
        var zip = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".zip");
        ZipFile.CreateFromDirectory(Path.GetDirectoryName(project)!, zip);

        try
        {
            var entryPoint = EntryPointExtractor.ExtractEntryPoint(zip, true, RobotStartedBy.Runner);
            await _robot.StartAsync(zip, entryPoint, "{\"count\": 4}", false, true, RobotStartedBy.Runner);
        }
        finally
        {
            File.Delete(zip);
        }

        Assert.Empty(_errors);
        Assert.Equal(new[] { "big 10", "second got oops" }, _log);
        var end = Assert.Single(_output, line => line.StartsWith("------End_params "));
        var variables = JsonConvert.DeserializeObject<FinishedScriptParameters>(end["------End_params ".Length..])!
            .ScriptParameters.ToDictionary(p => p.Name, p => p.Value);
        Assert.Equal("4", variables["count"]);
        Assert.Equal("10", variables["total"]);
        Assert.Equal("oops", variables["caught"]);
        Assert.False(_robot.IsBusy);
    }

    [Fact]
    public async Task UnhandledStepErrorIsReportedAndNoFinalVariablesAreSent()
    {
        var main = new ScriptBuilder()
            .WithScriptVariables("total", typeof(int))
            .WithStep<WriteLog>().WithPropertyValue(nameof(WriteLog.Text), "before")
            .WithStep<ThrowException>().WithOption(0).WithPropertyValue(nameof(ThrowException.Text), "boom")
            .WithStep<WriteLog>().WithPropertyValue(nameof(WriteLog.Text), "after")
            .Build();
        var project = WriteProject(("Main.evvivio", main));

        var entryPoint = EntryPointExtractor.ExtractEntryPoint(project, false, RobotStartedBy.Runner);
        await _robot.StartAsync(project, entryPoint, null, false, false, RobotStartedBy.Runner);

        Assert.Equal(new[] { "before" }, _log);
        var error = Assert.Single(_errors);
        Assert.StartsWith("boom: ", error);
        Assert.EndsWith($"Положение в сценарии: \"2\"\nПоложение в основном сценарии: \"\"\n\nboom\nШаг: \"{main.Logic.Childs[1].Title}\"\nДочерняя ошибка: \"\"\n", error);
        Assert.Contains("Script exception:", _output);
        Assert.DoesNotContain(_output, line => line.StartsWith("------End_params"));
    }

    [Fact]
    public async Task ProjectWithoutEntryPointCannotBeRead()
    {
        var project = WriteProject(("Main.evvivio", new ScriptBuilder().Sleep(0).Build()));
        var saved = new FileSaver(project).ReadProject(out _);
        saved.Files.Single().IsMain = false;
        new FileSaver(project).Save(saved);

        var entryPoint = EntryPointExtractor.ExtractEntryPoint(project, false, RobotStartedBy.Runner);
        var error = await Assert.ThrowsAsync<Exception>(() => _robot.StartAsync(project, entryPoint, null, false, false, RobotStartedBy.Runner));

        Assert.Equal(string.Empty, entryPoint);
        Assert.StartsWith("Robot can't read script file", error.Message);
        Assert.False(_robot.IsBusy);
    }

    [Fact]
    public async Task ParameterThatFailsToParseLeavesTheRobotFreeForTheNextStart()
    {
        var project = WriteProject(("Main.evvivio", new ScriptBuilder()
            .WithScriptParameterExpression<int>("count", "2")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "\"count \" + count").Build()));
        var entryPoint = EntryPointExtractor.ExtractEntryPoint(project, false, RobotStartedBy.Runner);

        await Assert.ThrowsAsync<FormatException>(() => _robot.StartAsync(project, entryPoint, "{\"count\": \"two\"}", false, false, RobotStartedBy.Runner));

        Assert.False(_robot.IsBusy);
        await _robot.StartAsync(project, entryPoint, "{\"count\": 3}", false, false, RobotStartedBy.Runner);
        Assert.Equal(new[] { "count 3" }, _log);
    }

    [Fact]
    public async Task ProjectWhoseScriptFileIsMissingReportsTheMissingPath()
    {
        var project = WriteProject(("Main.evvivio", new ScriptBuilder().Sleep(0).Build()));
        File.Delete(Path.Combine(_dir, "Main.evvivio"));

        var entryPoint = EntryPointExtractor.ExtractEntryPoint(project, false, RobotStartedBy.Runner);
        var error = await Assert.ThrowsAsync<Exception>(() => _robot.StartAsync(project, entryPoint, null, false, false, RobotStartedBy.Runner));

        Assert.Equal($"Robot can't read script file: Внутренняя не корректность сценария, неизвестный путь {Path.Combine(_dir, "Main.evvivio")}.", error.Message);
    }

    [Fact]
    public async Task CitrixStepGoesToItsRuntimerAndEndsWithoutAnIcaSession()
    {
        var main = new ScriptBuilder()
            .WithStep<LaunchChrome>().WithOption(0)
                .WithPropertyValue(nameof(LaunchChrome.URL), "about:blank")
                .WithPropertyValue(nameof(LaunchChrome.RuntimerKind), RuntimerKind.Citrix)
            .WithStep<WriteLog>().WithPropertyValue(nameof(WriteLog.Text), "after")
            .Build();
        var project = WriteProject(("Main.evvivio", main));

        var entryPoint = EntryPointExtractor.ExtractEntryPoint(project, false, RobotStartedBy.Runner);
        await _robot.StartAsync(project, entryPoint, null, false, false, RobotStartedBy.Runner);

        Assert.Empty(_log);
        Assert.StartsWith("The Citrix ICA virtual channel 'EVVRPA' is not available: no ICA session.: ", Assert.Single(_errors));
    }

    [Fact]
    public async Task StopRightAfterStartCancelsTheRun()
    {
        var project = WriteProject(("Main.evvivio", new ScriptBuilder().Sleep(30)
            .WithStep<WriteLog>().WithPropertyValue(nameof(WriteLog.Text), "after").Build()));
        var stopped = false;
        _robot.Stopped += (_, _) => stopped = true;
        var entryPoint = EntryPointExtractor.ExtractEntryPoint(project, false, RobotStartedBy.Runner);
        var watch = Stopwatch.StartNew();

        var run = _robot.StartAsync(project, entryPoint, null, false, false, RobotStartedBy.Runner);
        await _robot.StopAsync();
        await run;

        Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10));
        Assert.True(stopped);
        Assert.Empty(_log);
        Assert.Empty(_errors);
        Assert.False(_robot.IsBusy);
    }

    /// <summary> Saves the scripts and a project whose main script is the first one. </summary>
    private string WriteProject(params (string Name, Script Script)[] scripts)
    {
        var projectPath = Path.Combine(_dir, "project.pixproj");
        var project = new RobotizationProject(projectPath);
        foreach (var (name, script) in scripts)
        {
            script.Path = Path.Combine(_dir, name);
            script.Save();
            project.AddFile(script.Path);
        }

        project.SetMainScript(scripts[0].Script.Path);
        new FileSaver(projectPath).Save(project);
        return projectPath;
    }
}
