using System.Text;
using CodeContractor.FeatureManagement;
using EVVIVIO.FeatureFlags;
using EVVIVIO.FeatureFlags.Files;
using Xunit;

namespace Core.Tests;

public class FeatureFlagTests
{
    [Fact]
    public void LaterFeatureFileOverridesEarlierAndUnsetFlagsAreOff()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        var first = Path.Combine(dir, "Features.json");
        var second = Path.Combine(dir, "Features.Custom.json");
        File.WriteAllText(first, """{ "NoSleepOn": true, "LoadAllDll": true, "NotAFeature": true, }""");
        File.WriteAllText(second, """{ "LoadAllDll": { "Enabled": false }, "NewScrapper": { "Release": "1.0" } }""");

        var manager = new FeatureManager<Features>(new[] { first, second, Path.Combine(dir, "missing.json") },
            launchedAssembly: typeof(FeatureFlagTests).Assembly);
        manager.LoadFlags();

        Assert.True(manager.IsEnabled(Features.NoSleepOn));
        Assert.False(manager.IsEnabled(Features.LoadAllDll));
        Assert.True(manager.IsEnabled(Features.NewScrapper));
        Assert.False(manager.IsEnabled(Features.UseWebMessagingHost));
    }

    [Fact]
    public void ReleaseNewerThanTheLaunchedAssemblyIsOffAndAWrongValueThrows()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        var file = Path.Combine(dir, "Features.json");
        File.WriteAllText(file, """{ "NoSleepOn": { "Release": 999 } }""");
        var manager = new FeatureManager<Features>(new[] { file }, launchedAssembly: typeof(FeatureFlagTests).Assembly);
        manager.LoadFlags();
        Assert.False(manager.IsEnabled(Features.NoSleepOn));

        File.WriteAllText(file, """{ "NoSleepOn": { "Enabled": 1 } }""");
        Assert.Throws<FormatException>(manager.LoadFlags);
    }

    [Fact]
    public void FlagsComeFromAGivenReaderWhoseNamesAreNoFiles()
    {
        var reader = new FixedTextReader("""{ "NoSleepOn": true }""");
        var manager = new FeatureManager<Features>(new[] { "Features.Remote.json" }, reader, typeof(FeatureFlagTests).Assembly);
        manager.LoadFlags();

        Assert.True(manager.IsEnabled(Features.NoSleepOn));
    }

    private sealed class FixedTextReader(string text) : ITextReader
    {
        public string ReadAllText(string filename, Encoding encoding) => text;
    }
}
