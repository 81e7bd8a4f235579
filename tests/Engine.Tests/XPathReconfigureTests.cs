using System.Text.Json;
using VALVINOR.Json;
using VALVINOR.XPath;
using Xunit;

namespace Engine.Tests;

public class XPathReconfigureTests
{
    // Studio's scraping master: a second element of the same kind widens the first one's locator to both.
    [Fact]
    public void SecondElementDropsWhatDiffers()
    {
        var settings = XPathSettings.TryParse("/Window[@Name='Shop']/List/ListItem[@Name='Apple'][1]", out _);

        settings.ReconfigureByXPath("/Window[@Name='Shop']/List/ListItem[@Name='Pear'][2]", false);

        Assert.Equal("/Window[@Name='Shop']/List/ListItem", settings.XPath.Replace(" = ", "="));
    }

    [Fact]
    public void OtherStructureThrows()
    {
        var settings = XPathSettings.TryParse("/Window/List/ListItem", out _);

        Assert.Throws<InvalidOperationException>(() => settings.ReconfigureByXPath("/Window/Tree/TreeItem", false));
    }

    [Fact]
    public void SettingsSurviveAJsonRoundTrip()
    {
        var settings = XPathSettings.TryParse("/Window[@Name='Shop']/List/ListItem[@Name='Apple'][1]", out _);
        var options = new JsonSerializerOptions { Converters = { new XPathSettingsJsonConverter() } };

        var read = JsonSerializer.Deserialize<XPathSettings>(JsonSerializer.Serialize(settings, options), options);

        Assert.Equal(settings.XPath, read!.XPath);
    }
}
