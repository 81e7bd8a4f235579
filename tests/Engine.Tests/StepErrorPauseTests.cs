using VALVINOR;
using VALVINOR.Core.Base;
using VALVINOR.Engine;
using Xunit;

namespace Engine.Tests;

/// <summary> Studio's retry / ignore: a run paused at a failed step. </summary>
public sealed class StepErrorPauseTests
{
    private static async Task<List<string>> RunPausedAtError(Action<ExecutionManager> choose)
    {
        var log = new List<string>();
        var manager = new ExecutionManager { Directory = Path.GetTempPath(), PauseOnStepError = true };
        manager.OnLog += (_, e) => log.Add(e.Message);
        manager.OnScriptException += info => log.Add("error");
        var script = new ScriptBuilder()
            .WithScriptVariablesExpression<int>("d", "0")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "\"10 / d = \" + (10 / d)")
            .WithStep<WriteLog>().WithPropertyValue(nameof(WriteLog.Text), "after")
            .Build();

        var run = manager.StartAsync(script);
        var waited = 0;
        while (!manager.IsScriptExceptionAndPause && waited++ < 500)
            await Task.Delay(20);
        Assert.True(manager.IsScriptExceptionAndPause);
        choose(manager);
        await run.WaitAsync(TimeSpan.FromSeconds(30));
        return log;
    }

    [Fact]
    public async Task RetryRunsTheFailedStepAgain()
    {
        var log = await RunPausedAtError(m =>
        {
            m.Context.Get("d").Value = 2;
            m.RetryStep();
        });

        Assert.Equal(new[] { "10 / d = 5", "after" }, log);
    }

    [Fact]
    public async Task IgnoreGoesOnWithTheNextStep()
    {
        var log = await RunPausedAtError(m => m.IgnoreStep());

        Assert.Equal(new[] { "after" }, log);
    }
}
