using Activities.SmartWeb;
using Activities.Web;
using EVVIVIO.GPT.Engine;
using VALVINOR;
using VALVINOR.Core.Base;
using Web.Core;

namespace WebActivities.Tests;

/// <summary>
/// SmartInput and SmartClick find their elements from the page script's element list through the
/// GPT engine, here the OpenAI stand-in on loopback.
/// </summary>
public sealed class SmartWebTests : IDisposable
{
    private const string Page = """
        <!DOCTYPE html>
        <html><head><title>Weather</title></head><body>
        <label for="city">City</label><input id="city">
        <button onclick="document.getElementById('out').textContent = 'Weather for ' + document.getElementById('city').value">Show weather</button>
        <button onclick="document.getElementById('out').textContent = 'cleared'">Clear</button>
        <p id="out">waiting</p>
        </body></html>
        """;

    private readonly Chromium _chromium = new(Page);

    public void Dispose() => _chromium.Dispose();

    [Fact]
    public async Task TypesAndClicksTheDescribedElementsAndFailsOnADescriptionMatchingNothing()
    {
        await using var standIn = OpenAIStandIn.StandIn.Create(["--urls=http://127.0.0.1:0", "--ApiKey=sk-test"]);
        await standIn.StartAsync();
        PIXGPTEngine.BaseDomain = standIn.Urls.First();

        var script = new ScriptBuilder()
            .WithScriptVariables("browser", typeof(WebBrowser))
            .WithScriptVariables("text", typeof(string))
            .WithStep<LaunchChrome>().WithOption(0)
                .WithPropertyValue(nameof(LaunchChrome.URL), _chromium.Url)
                .WithPropertyExpression(nameof(LaunchChrome.Browser), "browser")
            .WithStep<SmartInput>().WithOption(0)
                .WithPropertyExpression(nameof(SmartInput.Browser), "browser")
                .WithPropertyExpression(nameof(SmartInput.GPTEngine), "new EVVIVIO.GPT.Engine.PIXGPTEngine(\"sk-test\")")
                .WithPropertyValue(nameof(SmartInput.ElementDescription), "the city field")
                .WithPropertyValue(nameof(SmartInput.InputText), "Paris")
            .WithStep<SmartClick>()
                .WithPropertyExpression(nameof(SmartClick.Browser), "browser")
                .WithPropertyExpression(nameof(SmartClick.GPTEngine), "new EVVIVIO.GPT.Engine.PIXGPTEngine(\"sk-test\")")
                .WithPropertyValue(nameof(SmartClick.ElementDescription), "Show weather button")
            .WithStep<GetText>().WithOption(0)
                .WithPropertyExpression(nameof(GetText.Browser), "browser")
                .WithPropertyValue(nameof(GetText.SearchBy), ElementSearchBy.XPath)
                .WithPropertyValue(nameof(GetText.SearchString), "//p[@id='out']")
                .WithPropertyExpression(nameof(GetText.Value), "text")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "text")
            .WithStep<SmartClick>()
                .WithPropertyExpression(nameof(SmartClick.Browser), "browser")
                .WithPropertyExpression(nameof(SmartClick.GPTEngine), "new EVVIVIO.GPT.Engine.PIXGPTEngine(\"sk-test\")")
                .WithPropertyValue(nameof(SmartClick.ElementDescription), "purple elephant")
            .WithStep<WriteLog>().WithPropertyValue(nameof(WriteLog.Text), "after")
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.Equal(new[] { "GPT response: [/html[1]/body[1]/input[1]]", "GPT response: [/html[1]/body[1]/button[1]]", "Weather for Paris" }, run.Log);
        Assert.Contains("Element: 'purple elephant' was not found in the browser", Assert.Single(run.Errors));
    }
}
