using Runner.Core.Contacts;
using Runner.Core.Contacts.Paths;
using Runner.Core.Util;
using Xunit;

namespace Core.Tests;

public class ContactTests
{
    [Fact]
    public void LocalTaskContactGetsItsFoldersAndSettingsFileUnderTheRunnerFolder()
    {
        IContact contact = new ContactBase { Paths = new LocalTaskContactPaths(), DisplayStyle = new() { DisplayName = "Invoices" } };
        contact.BuildPaths();

        var paths = (LocalTaskContactPaths)contact.Paths;
        var expected = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EVVIVIO", "Runner", "Contacts", "Invoices");
        Assert.Equal(expected, paths.ContactPath);
        Assert.Equal(Path.Combine(expected, "History"), paths.HistoryFolder);
        Assert.Equal(Path.Combine(expected, "Launches"), paths.LaunchesFolder);
        Assert.Equal(Path.Combine(expected, "LocalTaskContactSettings.json"), paths.ContactSettingsFilename);
    }

    [Fact]
    public void ProjectNamesBecomeUniqueDisplayNamesWithoutDisallowedSymbols()
    {
        var existing = new List<string> { "My: report", "My_ report", "My_ report (2)" };
        Assert.Equal("My_ report (3)", ContactHelper.GetDefaultUniqueDisplayName("/projects/My: report.zip", existing));
        Assert.Equal("Sales", ContactHelper.GetDefaultUniqueDisplayName("/projects/Sales.pixproj", existing));

        var guid = ContactHelper.MakeNewUniqueContactGuid(new List<Guid>());
        Assert.NotEqual(ReservedGuids.RunnerContactGuid, guid);
    }
}
