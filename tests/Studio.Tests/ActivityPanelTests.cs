using System.IO.Abstractions;
using ReactiveUI;
using Studio.Notifications;
using Studio.Notifications.Handlers;
using Studio.Project;
using Studio.ViewModels;
using VALVINOR;
using VALVINOR.Logic;

namespace Studio.Tests;

/// <summary>
/// The activity panel of the project screen MainViewModel opens, driven as its view drives it: an activity
/// double-clicked in the tree becomes a step of the open script.
/// </summary>
public sealed class ActivityPanelTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("studio-activity").FullName;

    static ActivityPanelTests()
    {
        // Studio keeps its recent files under LocalApplicationData.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("studio-appdata").FullName);
    }

    public void Dispose() => Directory.Delete(_dir, true);

    [Fact]
    public void ActivityPickedInTheTreeBecomesAStepOfTheOpenScript()
    {
        var script = new ScriptBuilder().Build();
        script.Path = Path.Combine(_dir, "Main.evvivio");
        script.Save();
        var main = new MainViewModel(null, null, new ScriptTemplateManager(new FileSystem()), new ProjectTemplateManager(), null,
            new StudioNotificationManager(), new StudioNotificationHandlerContainer(), null, null, null);
        main.OpenPath(script.Path).Subscribe();

        var panel = main.ProjectScreen!.ActivityPanelViewModel;
        var picked = panel.ActivityTree.SelectMany(group => group.Children).First(item => item.Activity != null);
        panel.ActivityToAddInScript.Execute(picked).Subscribe();

        var step = Assert.IsType<ExecutableStep>(Assert.Single(main.ProjectScreen.ActiveDocument!.Script.Logic.Childs));
        Assert.Equal(picked.Activity!.GetType(), step.Activity.GetType());
    }
}
