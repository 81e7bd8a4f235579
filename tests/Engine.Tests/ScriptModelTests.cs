using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using VALVINOR;
using VALVINOR.BaseActivities.Enums;
using VALVINOR.Core.Base;
using VALVINOR.Engine;
using VALVINOR.Engine.Enums;
using VALVINOR.Logic;
using VALVINOR.Logic.Savers;
using Xunit;

namespace Engine.Tests;

/// <summary>
/// Projects and scripts are saved and read back through FileSaver as the Studio and the robot do.
/// </summary>
public sealed class ScriptModelTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("engine-tests").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    [Fact]
    public void ProjectRoundTripsThroughFileSaver()
    {
        var projectPath = Path.Combine(_dir, "project.pixproj");
        var project = new RobotizationProject(projectPath) { Description = "demo" };
        project.AddFile(Path.Combine(_dir, "Main.evvivio"));
        project.AddFile(Path.Combine(_dir, "lib", "Second.evvivio"));
        project.SetMainScript(Path.Combine(_dir, "Main.evvivio"));
        project.Dependencies.Add(new ProjectDependency { Id = "Pkg", Version = "1.2.3" });
        project.AddOrUpdateMasterUploadId("http://master", 7);

        new FileSaver(projectPath).Save(project);
        var read = new FileSaver(projectPath).ReadProject(out var exception);

        Assert.Null(exception);
        Assert.Equal(projectPath, read.FilePath);
        Assert.Equal("demo", read.Description);
        Assert.Equal(new[] { "Main.evvivio", Path.Combine("lib", "Second.evvivio") }, read.Files.Select(f => f.Path));
        Assert.Equal("Main.evvivio", read.Files.Single(f => f.IsMain).Path);
        Assert.Equal("1.2.3", read.Dependencies.Single().Version);
        Assert.Equal(7, read.GetMasterUploadId("http://master"));
    }

    [Fact]
    public void BuiltScriptRoundTripsThroughFileSaver()
    {
        var scriptPath = Path.Combine(_dir, "Main.evvivio");
        var script = new ScriptBuilder()
            .WithScriptParameterExpression<int>("count", "3")
            .WithScriptVariables("total", typeof(int))
            .For(1, "count")
            .If("total > 2")
                .Do(b => b.Sleep(1))
                .ElseIfDo("total > 1", b => b.Sleep(2))
                .ElseDo(b => b.Sleep(3))
            .Switch(5)
                .Case(4, CaseOperator.Greater, b => b.Sleep(4))
                .DefaultCase(b => b.Sleep(5))
            .Try()
                .Do(b => b.Sleep(6))
                .CatchDo(b => b.Sleep(7))
            .Build();
        script.Path = scriptPath;
        script.Save();

        var read = new FileSaver(scriptPath).ReadScript(out var exception);

        Assert.Null(exception);
        Assert.Equal(scriptPath, read.Path);
        Assert.Equal(typeof(int), read.Params.Single(p => p.Name == "count").Type);
        Assert.Equal("3", read.Params.Single().DefaultValueExpression);
        Assert.Equal("total", read.Variables.Single().Name);

        var steps = read.Logic.Childs.Cast<ExecutableStep>().ToList();
        Assert.Equal(new[] { typeof(LoopFor), typeof(If), typeof(Switch), typeof(TryCatch) }, steps.Select(s => s.ActivityType));
        Assert.Equal("count", steps[0].PropertyValues.Single(v => v.PropertyName == nameof(LoopFor.To)).Expression);

        var ifBranches = steps[1].Childs.Cast<ExecutableStep>().ToList();
        Assert.Equal(new[] { typeof(IfTrue), typeof(ElseIf), typeof(IfFalse) }, ifBranches.Select(s => s.ActivityType));
        Assert.Equal("total > 1", ifBranches[1].PropertyValues.Single(v => v.PropertyName == nameof(ElseIf.Condition)).Expression);
        Assert.All(ifBranches, branch => Assert.IsType<Sleep>(((ExecutableStep)branch.Childs.Single()).Activity));

        var caseStep = (ExecutableStep)steps[2].Childs[0];
        Assert.Equal(CaseOperator.Greater, caseStep.PropertyValues.Single(v => v.PropertyName == nameof(Case.Operator)).Value);
        Assert.Equal(4, caseStep.PropertyValues.Single(v => v.PropertyName == nameof(Case.Value)).Value);
        Assert.Same(steps[2], caseStep.Parent);
        Assert.Equal(new[] { typeof(Try), typeof(Catch), typeof(Finally) }, steps[3].Childs.Cast<ExecutableStep>().Select(s => s.ActivityType));
    }

    [Fact]
    public void StepWithUnknownActivityIsReadAsUnresolvedStep()
    {
        var scriptPath = Path.Combine(_dir, "Broken.evvivio");
        var script = new ScriptBuilder().Sleep(1).While("true").Do(b => b.Sleep(2)).Build();
        script.Path = scriptPath;
        script.Save();
        File.WriteAllText(scriptPath, File.ReadAllText(scriptPath).Replace(typeof(LoopWhile).FullName, "Removed.Activity"));

        var read = new FileSaver(scriptPath).ReadScript(out var exception);

        Assert.Null(exception);
        Assert.IsType<Sleep>(((ExecutableStep)read.Logic.Childs[0]).Activity);
        var unresolved = Assert.IsType<UnresolvedStep>(read.Logic.Childs[1]);
        Assert.False(unresolved.IsExecutable);
        Assert.IsType<Sleep>(((ExecutableStep)unresolved.Childs.Single()).Activity);
    }

    [Fact]
    public void CodeReadsAndWritesContextVariables()
    {
        var context = new Context();
        context.Add("count", "script", DataElementType.Simple, typeof(int), 2);
        context.Add("names", "script", DataElementType.Simple, typeof(List<string>), new List<string> { "a", "bb" });

        Assert.Equal(5L, Coder.ExecuteExpression("count + names.Sum(n => n.Length)", Coder.DefaultNamespaces, context, typeof(long)));

        Coder.ExecuteCode("count = count * 10; names.Add(\"c\");", Coder.DefaultNamespaces, context);

        Assert.Equal(20, context.Get("count").Value);
        Assert.Equal(3, ((List<string>)context.Get("names").Value).Count);
    }

    [Fact]
    public void ElseBranchIsOnlyForIf()
    {
        var builder = new ScriptBuilder().Sleep(1);

        Assert.Throws<Exception>(() => builder.ElseDo(b => b.Sleep(2)));
    }

    [Theory]
    [InlineData(CaseOperator.Equal, 5, 5.0, true)]
    [InlineData(CaseOperator.Greater, 5, 4, true)]
    [InlineData(CaseOperator.LessOrEqual, 5, 4, false)]
    [InlineData(CaseOperator.Contains, "robot", "bot", true)]
    [InlineData(CaseOperator.NotContainsIn, "b", "abc", false)]
    public void CaseComparesSwitchValueByOperator(CaseOperator op, object switchValue, object caseValue, bool expected)
    {
        var @case = new Case { Operator = op, Value = caseValue };

        Assert.Equal(expected, @case.IsMatch(switchValue));
    }
}
