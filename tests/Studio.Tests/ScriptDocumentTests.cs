using System.IO.Abstractions;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Studio.Notifications;
using Studio.Notifications.Handlers;
using Studio.Project;
using Studio.ViewModels.Creation;
using Studio.ViewModels.Editors;
using Studio.ViewModels.ProjectScreen;
using Studio.ViewModels.ProjectScreen.Panels;
using VALVINOR;
using VALVINOR.Core.Base;
using VALVINOR.Engine;
using VALVINOR.Logic;

namespace Studio.Tests;

/// <summary>Scripts opened from their files in the project screen and edited as its panels, pickers and editors do.</summary>
public sealed class ScriptDocumentTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("studio-document").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    [Fact]
    public void BreakpointIsSetOnAStepOfAReopenedScript()
    {
        var document = Open(new ScriptBuilder().WithStep<WriteLog>().Build()).ActiveDocument!;
        var step = document.Script.Logic.Childs[0];
        document.EditableSteps.Add(step);

        document.ToggleStepsBreakpoints.Execute().Subscribe();

        Assert.True(step.HaveBreakPoint);
    }

    // The picked path becomes the property's text, which the editor writes back as the expression the run evaluates.
    [Fact]
    public async Task PickedFilePathSurvivesTheEditor()
    {
        var screen = Open(new ScriptBuilder().WithStep<WriteLog>().WithPropertyValue(nameof(WriteLog.Text), "none").Build());
        var logPanel = screen.LogPanelViewModel;
        var document = screen.ActiveDocument!;
        var step = document.Script.Logic.Childs[0];
        var text = step.PropertyValues.First(value => value.PropertyName == nameof(WriteLog.Text));
        var file = new FileInfo(@"C:\Users\x\new.txt");
        var picker = new StepPropertyValueEditorViewModel(text, step, document, new Context(), false, null!);
        picker.ShowFileDialog.RegisterHandler(context => context.SetOutput(file));
        await picker.SelectFilePath.Execute();

        var editor = screen.CreateEditorViewModel(new EditorCreationArguments(text, step, document, new Context()));
        editor.ForceCloseEditorWindowInteraction.RegisterHandler(context => context.SetOutput(Unit.Default));
        await editor.AcceptChangesCommand.Execute();
        await screen.StartDebug.Execute();

        Assert.Contains(logPanel.Entries, entry => entry.EndsWith("Info " + file.FullName));
    }

    // The expression row's tooltip reads the text again on each Expression change, as typed and as a picked variable.
    [Fact]
    public void ExpressionTooltipFollowsTheEdits()
    {
        var document = Open(new ScriptBuilder().WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "\"a\"").Build()).ActiveDocument!;
        var text = document.Script.Logic.Childs[0].PropertyValues.First(value => value.PropertyName == nameof(WriteLog.Text));
        var tooltips = new List<string>();
        text.WhenAnyValue(v => v.Expression).Select(_ => text.GetExpressionDisplayValue).Subscribe(tooltips.Add);

        document.Change(() => text.ValueRepresentation = "\"b\" + 1");
        document.Change(() => text.ValueRepresentation = "total");

        Assert.Equal(["\"a\"", "\"b\" + 1", "total"], tooltips);
    }

    [Fact]
    public async Task ScriptFromTheEmptyTemplateIsNamedAsGiven()
    {
        var host = new FileCreationHostViewModel(new ScriptTemplateManager(new FileSystem()), new ProjectTemplateManager(), FileCreationKind.Script, _dir);
        var page = (ScriptCreationPageViewModel)host.Router.GetCurrentViewModel()!;
        ((NewScriptCreationTabViewModel)page.SelectedTab).ScriptName = "Invoices";

        var path = await page.CreateCommand.Execute();

        Assert.Equal("Invoices", new ProjectScreenViewModel(null, Services(), path).ActiveDocument!.Script.Name);
    }

    [Fact]
    public void ParameterEditedInTheGridMarksTheDocumentModified()
    {
        var screen = Open(new ScriptBuilder().WithScriptParameter("amount", typeof(int)).Build());
        var parameter = Assert.Single(screen.ScriptParametersPanelViewModel.ScriptParameters!);

        parameter.DefaultValueExpression = "42";

        Assert.True(screen.ActiveDocument!.IsModified);
    }

    private ProjectScreenViewModel Open(Script script)
    {
        script.Path = Path.Combine(_dir, "Main.evvivio");
        script.Save();
        return new ProjectScreenViewModel(null, Services(), script.Path);
    }

    private static ProjectScreenServices Services() =>
        new(null, null, null, null, null, new StudioNotificationManager(), new StudioNotificationHandlerContainer(), null, null, null);
}
