using Activities.VBS;
using VALVINOR;
using VALVINOR.Core.Base;

namespace DocumentActivities.Tests;

/// <summary>
/// Windows Script Host (cscript) exists only on Windows; here the code's own path is followed:
/// the script is wrapped with its inputs, starting cscript fails and the activity records the
/// error instead of failing the run.
/// </summary>
public class VbsTests
{
    private static ScriptBuilder Run(string scriptPath) => new ScriptBuilder()
        .WithScriptVariables("error", typeof(Exception))
        .WithScriptVariables("outputs", typeof(Dictionary<string, object>))
        .WithStep<ExecuteVBS>()
            .WithPropertyValue(nameof(ExecuteVBS.FilePath), scriptPath)
            .WithPropertyExpression(nameof(ExecuteVBS.Inputs), "new Dictionary<string, object> { [\"a\"] = 2 }")
            .WithPropertyExpression(nameof(ExecuteVBS.OutputKeys), "new List<object> { \"total\" }")
            .WithPropertyExpression(nameof(ExecuteVBS.ExceptionOfScript), "error")
            .WithPropertyExpression(nameof(ExecuteVBS.Outputs), "outputs")
        .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "error.GetType().Name + \" \" + outputs.Count");

    [Fact]
    public async Task WithoutScriptHostTheStartErrorIsRecordedAndTheWrappedScriptRemoved()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        var script = Path.Combine(folder, "sum.vbs");
        File.WriteAllText(script, "Dim total\ntotal = a + 1\n");

        var run = await RobotRun.RunAsync(Run(script).Build());

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal("Win32Exception 0", Assert.Single(run.Log));
        Assert.Equal(new[] { script }, Directory.GetFiles(folder));
    }

    [Fact]
    public async Task MissingScriptFileIsRecorded()
    {
        var run = await RobotRun.RunAsync(Run(Path.Combine(Path.GetTempPath(), "no-such-script.vbs")).Build());

        Assert.Equal("FileNotFoundException 0", Assert.Single(run.Log));
    }

    [Fact]
    public void AnInputRemovesOnlyItsOwnSourceDeclaration()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        var script = Path.Combine(folder, "sum.vbs");
        File.WriteAllText(script, "Dim total, totalCount\ntotalCount = total + 1\n");

        var generated = new VBScript(script).GenerateExecuteScript(new Dictionary<string, object?> { ["total"] = 2 }, new List<object?> { "totalCount" });

        Assert.Contains("dim totalcount", File.ReadAllText(generated), StringComparison.OrdinalIgnoreCase);
    }
}
