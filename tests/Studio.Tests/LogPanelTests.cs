using System.Reactive.Linq;
using Studio.Notifications;
using Studio.Notifications.Handlers;
using Studio.ViewModels.ProjectScreen;
using VALVINOR;
using VALVINOR.Core.Base;

namespace Studio.Tests;

public class LogPanelTests
{
    // A script opened in the project screen and run from it: its log shows in the log panel.
    [Fact]
    public async Task RunLogShowsInLogPanel()
    {
        var script = new ScriptBuilder().WithStep<WriteLog>().WithPropertyValue(nameof(WriteLog.Text), "hello from the run").Build();
        script.Path = Path.Combine(Directory.CreateTempSubdirectory("studio-log").FullName, "Main.evvivio");
        script.Save();
        var services = new ProjectScreenServices(null, null, null, null, null, new StudioNotificationManager(), new StudioNotificationHandlerContainer(), null, null, null);
        var screen = new ProjectScreenViewModel(null, services, script.Path);
        var logPanel = screen.LogPanelViewModel;

        await screen.StartDebug.Execute();

        Assert.Contains(logPanel.Entries, entry => entry.EndsWith("Info hello from the run"));
    }
}
