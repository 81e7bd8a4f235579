using System.Diagnostics;
using VALVINOR;
using VALVINOR.BaseActivities;
using VALVINOR.BaseActivities.Enums;
using VALVINOR.Collections;
using VALVINOR.Core.Base;
using VALVINOR.Engine;
using Xunit;

namespace RobotRun.Tests;

/// <summary> Control actions of the built-in activities as ExecutionManager carries them out. </summary>
public sealed class EngineFlowTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("engine-flow").FullName;
    private readonly ExecutionManager _manager = new();
    private readonly List<string> _log = new();

    public EngineFlowTests()
    {
        _manager.Directory = _dir;
        _manager.OnLog += (_, e) => _log.Add(e.Message);
        _manager.OnScriptException += info => _log.Add("error: " + info.Exception.Message);
    }

    public void Dispose() => Directory.Delete(_dir, true);

    private static ScriptBuilder Log(ScriptBuilder b, string expression) =>
        b.WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), expression);

    private void SaveScript(string name, string value)
    {
        var script = new ScriptBuilder().WithScriptVariablesExpression<int>("x", value).Build();
        script.Path = Path.Combine(_dir, name);
        script.Save();
    }

    [Fact]
    public async Task WhileSwitchGoToTryFixParallelAndReturnFollowTheirActivities()
    {
        SaveScript("One.evvivio", "1");
        SaveScript("Two.evvivio", "2");
        var builder = new ScriptBuilder()
            .WithScriptVariables("n", typeof(int))
            .WithScriptVariables("d", typeof(int))
            .WithScriptVariables("snaps", typeof(List<ContextSnapshot>))
            .While("n < 3")
                .Do(b => b.WithStep<RandomValue>().WithOption(0)
                    .WithPropertyExpression(nameof(RandomValue.MinValue), "n + 1")
                    .WithPropertyExpression(nameof(RandomValue.MaxValue), "n + 2")
                    .WithPropertyExpression(nameof(RandomValue.ValueI), "n"))
            .Switch(0).WithPropertyExpression(nameof(VALVINOR.Core.Base.Switch.Expression), "n")
                .Case(2, CaseOperator.Equal, b => Log(b, "\"two\""))
                .Case(2, CaseOperator.Greater, b => Log(b, "\"more than two: \" + n"))
                .DefaultCase(b => Log(b, "\"other\""))
            .WithStep<ConditionalGoTo>().WithPropertyExpression(nameof(ConditionalGoTo.Condition), "n == 3");
        var goTo = builder.GetCurrentStep()!;
        Log(builder, "\"skipped\"");
        Log(builder, "\"target\"");
        goTo.SetPropertyValue(nameof(GoToBase.GUID), builder.GetCurrentStepID());
        var script = builder
            .TryFix()
                .Do(b => Log(b, "\"10 / d = \" + (10 / d)"))
                .FixDo(b => b.WithStep<RandomValue>().WithOption(0)
                    .WithPropertyValue(nameof(RandomValue.MinValue), 2)
                    .WithPropertyValue(nameof(RandomValue.MaxValue), 3)
                    .WithPropertyExpression(nameof(RandomValue.ValueI), "d"))
            .WithStep<ExecuteScriptsInParallelActivity>().WithPropertyExpression(nameof(ExecuteScriptsInParallelActivity.Snapshots), "snaps")
                .Do(b => b.WithStep<ExecuteScript>().WithPropertyValue(nameof(ExecuteScript.FilePath), "One.evvivio")
                    .WithStep<ExecuteScript>().WithPropertyValue(nameof(ExecuteScript.FilePath), "Two.evvivio"))
            .WithStep<Return>().WithOption(0)
            .WithStep<WriteLog>().WithPropertyValue(nameof(WriteLog.Text), "unreached")
            .Build();

        await _manager.StartAsync(script);

        Assert.Equal(new[] { "more than two: 3", "target", "10 / d = 5" }, _log);
        var snaps = (List<ContextSnapshot>)_manager.Context.Get("snaps").Value;
        Assert.Equal(new object[] { 1, 2 }, snaps.Select(s => s["x"]));
        Assert.Equal(2, _manager.Context.Get("d").Value);
    }

    [Fact]
    public async Task StopEndsASleepingRun()
    {
        var finished = false;
        _manager.OnFinish += _ => finished = true;
        var script = new ScriptBuilder().Sleep(30).Build();
        var watch = Stopwatch.StartNew();

        var run = _manager.StartAsync(script);
        await Task.Delay(300);
        _manager.Stop();
        await run;

        Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10));
        Assert.True(finished);
        Assert.Empty(_log);
    }
}
