using Activities.Web;
using Activities.Web.Core.CoreBrowsers;
using Activities.Web.Enums;
using ObsaNex.Helpers.Pipes.Services;
using Splat;
using VALVINOR;
using VALVINOR.Core.Base;
using Web.Core;

namespace WebActivities.Tests;

/// <summary>
/// Element calls the extension runs as statements: ElementMemberCall's Member option and the
/// scrolling before ClickElement's real-mouse click, in a Chromium window on the X display; and the
/// request ChromiumCoreElement sends for its child elements, answered as the extension answers.
/// </summary>
public sealed class ElementCallTests : IDisposable
{
    private const string Page = """
        <!DOCTYPE html>
        <html><head><title>Far</title></head><body>
        <p id="out">waiting</p><button id="near" onclick="out.textContent = 'near'">Near</button>
        <div style="height: 3000px"></div>
        <button id="far" onclick="out.textContent = 'far'">Far</button>
        </body></html>
        """;

    private readonly Chromium _chromium = new(Page, headless: false);

    public void Dispose() => _chromium.Dispose();

    private ScriptBuilder Launch() => new ScriptBuilder()
        .WithScriptVariables("browser", typeof(WebBrowser))
        .WithScriptVariables("text", typeof(string))
        .WithStep<LaunchChrome>().WithOption(0)
            .WithPropertyValue(nameof(LaunchChrome.URL), _chromium.Url)
            .WithPropertyExpression(nameof(LaunchChrome.Browser), "browser");

    private static async Task<RobotRun> ReadOutAsync(ScriptBuilder script) => await RobotRun.RunAsync(script
        .WithStep<GetText>().WithOption(0)
            .WithPropertyExpression(nameof(GetText.Browser), "browser")
            .WithPropertyValue(nameof(GetText.SearchBy), ElementSearchBy.XPath)
            .WithPropertyValue(nameof(GetText.SearchString), "//p[@id='out']")
            .WithPropertyExpression(nameof(GetText.Value), "text")
        .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "text")
        .WithStep<CloseBrowser>().WithOption(0).WithPropertyExpression(nameof(CloseBrowser.Browser), "browser")
        .Build());

    [Fact]
    public async Task MemberOptionClicksTheElement()
    {
        var run = await ReadOutAsync(Launch()
            .WithStep<ElementMemberCall>().WithOption(0)
                .WithPropertyExpression(nameof(ElementMemberCall.Browser), "browser")
                .WithPropertyValue(nameof(ElementMemberCall.SearchBy), ElementSearchBy.XPath)
                .WithPropertyValue(nameof(ElementMemberCall.SearchString), "//button[@id='near']")
                .WithPropertyValue(nameof(ElementMemberCall.Action), ElementMember.Click));

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal(new[] { "near" }, run.Log);
    }

    [Fact]
    public async Task MouseClickScrollsTheElementIntoViewFirst()
    {
        var run = await ReadOutAsync(Launch()
            .WithStep<ClickElement>().WithOption(0)
                .WithPropertyExpression(nameof(ClickElement.Browser), "browser")
                .WithPropertyValue(nameof(ClickElement.SearchBy), ElementSearchBy.XPath)
                .WithPropertyValue(nameof(ClickElement.SearchString), "//button[@id='far']")
                .WithPropertyValue(nameof(ClickElement.IsProgrammatic), false));

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal(new[] { "far" }, run.Log);
    }

    [Fact]
    public void CoreElementAsksTheExtensionForItsChildElements()
    {
        // The extension's replies to element requests: two child ids, "complete" for an option chosen.
        var host = new WebHostReplies
        {
            Reply = function => function == "element_getChildElements"
                ? """{"message":{"frameId":0,"response":[11,12]}}"""
                : """{"message":{"frameId":0,"response":"complete"}}"""
        };
        Locator.CurrentMutable.RegisterConstant<IWebHostMessageService>(host);
        try
        {
            var children = new ChromiumCoreElement(null!, 1, 7).GetChildElements();

            Assert.Equal(2, children.Count);
            Assert.Equal(new[] { "element_getChildElements" }, host.Requests);
        }
        finally
        {
            Locator.CurrentMutable.UnregisterCurrent<IWebHostMessageService>();
        }
    }
}
