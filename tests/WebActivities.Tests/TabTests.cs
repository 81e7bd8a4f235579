using Activities.Web;
using VALVINOR;
using VALVINOR.Core.Base;
using Web.Core;

namespace WebActivities.Tests;

/// <summary>Tabs of a Chromium window on the X display; each page is titled by its path.</summary>
public sealed class TabTests : IDisposable
{
    private const string Page = """
        <!DOCTYPE html>
        <html><head><script>document.title = 'Page ' + location.pathname.slice(1);</script></head><body></body></html>
        """;

    private readonly Chromium _chromium = new(Page, headless: false);

    public void Dispose() => _chromium.Dispose();

    [Fact]
    public async Task CreateTabSwitchesToTheNewTab()
    {
        var script = new ScriptBuilder()
            .WithScriptVariables("browser", typeof(WebBrowser))
            .WithScriptVariables("tabs", typeof(List<string>))
            .WithStep<LaunchChrome>().WithOption(0)
                .WithPropertyValue(nameof(LaunchChrome.URL), _chromium.Url + "A")
                .WithPropertyExpression(nameof(LaunchChrome.Browser), "browser")
            .WithStep<CreateTab>().WithPropertyExpression(nameof(CreateTab.Browser), "browser")
            .WithStep<NavigateURL>()
                .WithPropertyExpression(nameof(NavigateURL.Browser), "browser")
                .WithPropertyValue(nameof(NavigateURL.URL), _chromium.Url + "B")
            .WithStep<GetOpenedTabs>()
                .WithPropertyExpression(nameof(GetOpenedTabs.Browser), "browser")
                .WithPropertyExpression(nameof(GetOpenedTabs.List), "tabs")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "string.Join(\"|\", tabs)")
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal(new[] { "Page A|Page B" }, run.Log);
    }
}
