using System.Runtime.Serialization;
using System.Xml;
using VALVINOR;
using VALVINOR.Core;
using VALVINOR.Core.Base;
using VALVINOR.Engine;
using VALVINOR.Logic;
using VALVINOR.Logic.Savers;
using Xunit;

namespace Engine.Tests;

/// <summary>
/// The engine side of Studio's step commands (ScriptDocumentViewModel / ProjectScreenViewModel): the step tree is changed
/// as the view model changes it, then checked and run.
/// </summary>
public sealed class StepEditingTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("engine-edit").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    // Studio's clipboard and undo format (StepSerializer): the steps as the script file's DataContract XML.
    private static DataContractSerializer Serializer => new(typeof(List<AbstractStep>), ActivityManager.SerializableTypes);

    private static string Serialize(IEnumerable<AbstractStep> steps)
    {
        using var writer = new StringWriter();
        using (var xml = XmlWriter.Create(writer))
            Serializer.WriteObject(xml, steps.ToList());
        return writer.ToString();
    }

    private static AbstractStep[] Deserialize(string text, bool newIds)
    {
        using var reader = XmlReader.Create(new StringReader(text));
        var steps = ((List<AbstractStep>)Serializer.ReadObject(reader)!).ToArray();
        if (newIds)
            foreach (var step in steps)
                step.UpdateId(true);
        return steps;
    }

    private static AbstractStep Log(string text)
    {
        var step = StepFactory.Create(typeof(WriteLog));
        step.SetPropertyValue(nameof(WriteLog.Text), text);
        return step;
    }

    private static Script ScriptOf(params AbstractStep[] steps)
    {
        var script = new ScriptBuilder().Build();
        script.Logic.Add(steps);
        return script;
    }

    private static AbstractStep Box(params AbstractStep[] steps)
    {
        var box = StepFactory.Create(typeof(Container));
        box.Add(steps);
        return box;
    }

    private async Task<List<string>> Run(Script script)
    {
        var log = new List<string>();
        var manager = new ExecutionManager { Directory = _dir };
        manager.OnLog += (_, e) => log.Add(e.Message);
        manager.OnScriptException += info => log.Add("error: " + info.Exception?.Message);
        manager.OnRuntimeException += info => log.Add("error: " + info.Exception?.Message);
        await manager.StartAsync(script).WaitAsync(TimeSpan.FromSeconds(30));
        return log;
    }

    private static IEnumerable<AbstractStep> All(AbstractStep root) => root.Childs.SelectMany(s => All(s).Prepend(s));

    [Fact]
    public async Task CopiedStepsArePastedAfterTheSelectionWithNewIds()
    {
        var a = Log("a");
        var box = Box(Log("b"));
        var c = Log("c");
        var script = ScriptOf(a, box, c);

        // CutOrCopy(false) then PasteSteps with c selected.
        var pasted = Deserialize(Serialize(new[] { a, box }), newIds: true);
        script.Logic.Insert(c.Index + 1, pasted);

        var ids = All(script.Logic).Select(s => s.Id).ToList();
        Assert.Equal(ids.Count, ids.Distinct().Count());
        Assert.Same(pasted[1], pasted[1].Childs.Single().Parent);
        Assert.Equal(new[] { "a", "b", "c", "a", "b" }, await Run(script));
    }

    [Fact]
    public async Task CutStepsLeaveTheScriptAndPasteElsewhere()
    {
        var a = Log("a");
        var box = Box(Log("b"));
        var script = ScriptOf(a, box, Log("c"));

        // CutOrCopy(true), then PasteSteps with the container's child selected.
        var text = Serialize(new[] { a });
        script.DeleteSteps(new[] { a }, true);
        var anchor = box.Childs[0];
        anchor.Parent.Insert(anchor.Index + 1, Deserialize(text, newIds: true));

        Assert.Null(a.Parent);
        Assert.Equal(new[] { "b", "a", "c" }, await Run(script));
    }

    [Theory]
    [InlineData(typeof(Container))]
    [InlineData(typeof(TryCatch))]
    public async Task WrappedStepsRunInTheBodyOfTheirNewStep(Type wrapperType)
    {
        var a = Log("a");
        var b = Log("b");
        var script = ScriptOf(Log("first"), a, b, Log("last"));

        // WrapSelectedInContainer / WrapSelectedInTryCatch with a and b selected.
        var index = a.Index;
        var wrapper = StepFactory.Create(wrapperType);
        script.DeleteSteps(new[] { a, b }, true);
        script.Logic.Insert(index, wrapper);
        var body = wrapperType == typeof(TryCatch) ? wrapper.Childs[0] : wrapper;
        body.Add(new[] { a, b });

        Assert.Equal(new[] { a, b }, body.Childs);
        Assert.Equal(1, wrapper.Index);
        Assert.Equal(new[] { "first", "a", "b", "last" }, await Run(script));
    }

    [Fact]
    public async Task TryCatchWrapCatchesTheErrorOfAWrappedStep()
    {
        var failing = StepFactory.Create(typeof(WriteLog));
        failing.PropertyValues.Single(v => v.PropertyName == nameof(WriteLog.Text)).Expression = "(1 / int.Parse(\"0\")).ToString()";
        var script = ScriptOf(failing, Log("after"));

        var wrapper = StepFactory.Create(typeof(TryCatch));
        script.DeleteSteps(new[] { failing }, true);
        script.Logic.Insert(0, wrapper);
        wrapper.Childs[0].Add(new[] { failing });
        wrapper.Childs[1].Add(Log("caught"));

        Assert.Equal(new[] { "caught", "after" }, await Run(script));
    }

    [Fact]
    public async Task UndoRestoresADeletedStepAndRedoDeletesItAgain()
    {
        var box = Box(Log("b"));
        var script = ScriptOf(Log("a"), box, Log("c"));
        var history = new List<string> { Serialize(script.Logic.Childs) };

        // Delete, recorded as an undo point.
        script.DeleteSteps(new[] { box }, true);
        history.Add(Serialize(script.Logic.Childs));

        void Restore(string snapshot)
        {
            var steps = Deserialize(snapshot, newIds: false);
            script.DeleteSteps(script.Logic.Childs.ToArray(), false);
            script.Logic.Add(steps, false);
        }

        Restore(history[0]);
        var restored = script.Logic.Childs[1];
        Assert.Equal(box.Id, restored.Id);
        Assert.Same(restored, restored.Childs.Single().Parent);
        Assert.Equal(new[] { "a", "b", "c" }, await Run(script));

        Restore(history[1]);
        Assert.Equal(new[] { "a", "c" }, await Run(script));
    }

    [Fact]
    public async Task DisabledStepsAreSkippedAfterSaveAndReload()
    {
        var box = (ExecutableStep)Box(Log("inside"));
        var off = (ExecutableStep)Log("off");
        var path = Path.Combine(_dir, "Main.evvivio");
        var script = ScriptOf(Log("a"), off, box, Log("c"));

        // ToggleStepsEnabled on the step and the container, then Save.
        off.EnableStatus = false;
        box.EnableStatus = false;
        script.Path = path;
        new FileSaver(path).Save(script);
        var read = new FileSaver(path).ReadScript(out var exception);

        Assert.Null(exception);
        Assert.False(((ExecutableStep)read.Logic.Childs[1]).EnableStatus);
        Assert.False(((ExecutableStep)read.Logic.Childs[2].Childs[0]).IsEffectivelyEnabled);
        Assert.Equal(new[] { "a", "c" }, await Run(read));
    }

    [Fact]
    public async Task PanelActivitiesAndDroppedStepsLandWhereStudioAims()
    {
        var a = Log("a");
        var b = Log("b");
        var c = Log("c");
        var script = ScriptOf(a, b, c);

        // The activity panel adds after the selected step a.
        var added = StepFactory.Create(ActivityManager.List.First(x => x is WriteLog));
        added.SetPropertyValue(nameof(WriteLog.Text), "new");
        script.Logic.Insert(a.Index + 1, new[] { added });

        // DropStepData: c dropped before b (moved steps leave first).
        var index = b.Index;
        script.DeleteSteps(new[] { c }, true);
        script.Logic.Insert(index, new[] { c });

        Assert.Equal(new[] { "a", "new", "c", "b" }, await Run(script));
    }

    [Fact]
    public void StepsCannotBeDroppedIntoThemselves()
    {
        var inner = Box(Log("b"));
        var outer = Box(inner);

        // CheckDropDataEligibility refuses a target that is a dropped step or lies inside one.
        Assert.True(outer.IsAncestorOf(inner.Childs[0]));
        Assert.False(inner.IsAncestorOf(outer));
        Assert.False(inner.IsAncestorOf(inner));
    }

    [Fact]
    public async Task DebugRunPausesAtAToggledBreakpoint()
    {
        var b = Log("b");
        var script = ScriptOf(Log("a"), b, Log("c"));
        var log = new List<string>();
        var manager = new ExecutionManager { Directory = _dir, IsDebug = true };
        manager.OnLog += (_, e) => log.Add(e.Message);

        // ToggleBreakpoint on b, then a debug run.
        b.HaveBreakPoint = !b.HaveBreakPoint;
        var run = manager.StartAsync(script);
        for (var waited = 0; !manager.IsPausing && waited < 500; waited++)
            await Task.Delay(20);

        Assert.Same(b, manager.CurrentStep);
        Assert.Equal(new[] { "a" }, log);
        manager.Resume();
        await run.WaitAsync(TimeSpan.FromSeconds(30));
        Assert.Equal(new[] { "a", "b", "c" }, log);
    }

    [Fact]
    public async Task StepsMovedToANewScriptRunThroughTheCallThatReplacesThem()
    {
        var b = Log("b");
        var c = Log("c");
        var script = ScriptOf(Log("a"), b, c, Log("d"));
        var newPath = Path.Combine(_dir, "lib", "Moved.evvivio");
        Directory.CreateDirectory(Path.GetDirectoryName(newPath)!);
        var created = new ScriptBuilder().Build();
        created.Path = newPath;
        new FileSaver(newPath).Save(created);

        // MoveSelectedToNewScript with b and c selected.
        var moved = new FileSaver(newPath).ReadScript(out var exception)!;
        var index = b.Index;
        script.DeleteSteps(new[] { b, c }, true);
        moved.Logic.Add(new[] { b, c });
        new FileSaver(newPath).Save(moved);
        var call = StepFactory.Create(typeof(ExecuteScript));
        call.SetPropertyValue(nameof(ExecuteScript.FilePath), Path.GetRelativePath(_dir, newPath));
        script.Logic.Insert(index, call);

        Assert.Null(exception);
        Assert.Equal(new[] { "a", "b", "c", "d" }, await Run(script));
    }

    [Fact]
    public async Task OptionSetOnAStepWithNoneSelectedIsKeptAndTheScriptRuns()
    {
        var a = Log("a");
        var script = ScriptOf(a);

        // ScriptBuilder.WithOption on a step whose activity lists no options.
        a.SetOption(0);

        Assert.Equal(0, a.SelectedOptionId);
        Assert.Equal(new[] { "a" }, await Run(script));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void StepInsertedAtItsOwnPositionKeepsItsPlace(int position)
    {
        var steps = new[] { Log("a"), Log("b"), Log("c") };
        var script = ScriptOf(steps);

        // A drop right before the step itself: the index is the step's own, counted before it leaves.
        script.Logic.Insert(position, steps[position]);

        Assert.Equal(steps, script.Logic.Childs);
    }

    [Fact]
    public void DefaultValueAddedOnLoadNotifiesOnceAndNotAfterDispose()
    {
        // Only Text differs from its default, so Level is left out of the saved step and rebuilt on load.
        var loaded = Deserialize(Serialize(new[] { Log("a") }), newIds: false).Single();
        var level = loaded.PropertyValues.Single(v => v.PropertyName == nameof(WriteLog.Level));
        var notified = 0;
        loaded.PropertyChanged += (_, e) => notified += e.PropertyName == "Representation" ? 1 : 0;

        level.Value = LogLevel.Warn;
        Assert.Equal(1, notified);

        loaded.Dispose();
        level.Value = LogLevel.Error;
        Assert.Equal(1, notified);
    }
}
