using System.Data;
using System.IO.Pipes;
using System.Text.Json;
using Activities.Web;
using StreamJsonRpc;
using Web.Core.Browsers.Chromium;
using VALVINOR.Core.Base;
using VALVINOR;
using Web.Core;
using Web.Core.Enums;

// Every test's Chromium serves 059 on the user's one pipe name, so the test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebActivities.Tests;

/// <summary>
/// Scripts with the web activities run through the robot executor against Debian's Chromium, which
/// 057 starts and reaches through 059 and the EVVIVIO extension; and the element picker's requests on a
/// browser pipe.
/// </summary>
public sealed class WebActivitiesTests : IDisposable
{
    private const string Page = """
        <!DOCTYPE html>
        <html><head><title>Orders</title></head><body>
        <input id="name"><button id="go" onclick="document.getElementById('out').textContent = 'Hello, ' + document.getElementById('name').value">Go</button>
        <p id="out">waiting</p>
        <table id="orders"><tr><th>Item</th><th>Qty</th></tr><tr><td>Apple</td><td>3</td></tr><tr><td>Pear</td><td>5</td></tr></table>
        </body></html>
        """;

    private readonly Chromium _chromium = new(Page);

    public void Dispose() => _chromium.Dispose();

    [Fact]
    public async Task LaunchesChromiumTypesClicksReadsTextAttributeScriptAndTableAndCloses()
    {
        var script = new ScriptBuilder()
            .WithScriptVariables("browser", typeof(WebBrowser))
            .WithScriptVariables("text", typeof(string))
            .WithScriptVariables("table", typeof(DataTable))
            .WithScriptVariables("value", typeof(string))
            .WithScriptVariables("js", typeof(string))
            .WithStep<LaunchChrome>().WithOption(0)
                .WithPropertyValue(nameof(LaunchChrome.URL), _chromium.Url)
                .WithPropertyExpression(nameof(LaunchChrome.Browser), "browser")
            .WithStep<SendKeysInElement>().WithOption(0)
                .WithPropertyExpression(nameof(SendKeysInElement.Browser), "browser")
                .WithPropertyValue(nameof(SendKeysInElement.SearchBy), ElementSearchBy.XPath)
                .WithPropertyValue(nameof(SendKeysInElement.SearchString), "//input[@id='name']")
                .WithPropertyValue(nameof(SendKeysInElement.Keys), "Alice")
            .WithStep<ClickElement>().WithOption(0)
                .WithPropertyExpression(nameof(ClickElement.Browser), "browser")
                .WithPropertyValue(nameof(ClickElement.SearchBy), ElementSearchBy.XPath)
                .WithPropertyValue(nameof(ClickElement.SearchString), "//button[@id='go']")
            .WithStep<GetText>().WithOption(0)
                .WithPropertyExpression(nameof(GetText.Browser), "browser")
                .WithPropertyValue(nameof(GetText.SearchBy), ElementSearchBy.XPath)
                .WithPropertyValue(nameof(GetText.SearchString), "//p[@id='out']")
                .WithPropertyExpression(nameof(GetText.Value), "text")
            .WithStep<ScrapingData>().WithOption(0)
                .WithPropertyExpression(nameof(ScrapingData.Browser), "browser")
                .WithPropertyValue(nameof(ScrapingData.XPath), "//table[@id='orders']")
                .WithPropertyExpression(nameof(ScrapingData.Result), "table")
            .WithStep<GetAttribute>().WithOption(0)
                .WithPropertyExpression(nameof(GetAttribute.Browser), "browser")
                .WithPropertyValue(nameof(GetAttribute.SearchBy), ElementSearchBy.XPath)
                .WithPropertyValue(nameof(GetAttribute.SearchString), "//input[@id='name']")
                .WithPropertyValue(nameof(GetAttribute.PropertyName), "value")
                .WithPropertyExpression(nameof(GetAttribute.ResultValue), "value")
            .WithStep<ExecuteJSCode>()
                .WithPropertyExpression(nameof(ExecuteJSCode.Browser), "browser")
                .WithPropertyValue(nameof(ExecuteJSCode.JSCode), "return document.title + ' ' + document.querySelectorAll('td').length;")
                .WithPropertyExpression(nameof(ExecuteJSCode.Result), "js")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "text + \"|\" + value + \"|\" + js")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text),
                "string.Join(\";\", table.Columns[0].ColumnName, table.Columns[1].ColumnName, table.Rows[0][0], table.Rows[0][1], table.Rows[1][0], table.Rows[1][1], table.Rows.Count)")
            .WithStep<CloseBrowser>().WithOption(0).WithPropertyExpression(nameof(CloseBrowser.Browser), "browser")
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal(new[] { "Hello, Alice|Alice|Orders 4", "Item;Qty;Apple;3;Pear;5;2" }, run.Log);
    }

    [Fact]
    public async Task GetTextWithTextReadsTheInputsValueAndWithInnerTextItsInnerText()
    {
        var script = new ScriptBuilder()
            .WithScriptVariables("browser", typeof(WebBrowser))
            .WithScriptVariables("text", typeof(string))
            .WithScriptVariables("inner", typeof(string))
            .WithStep<LaunchChrome>().WithOption(0)
                .WithPropertyValue(nameof(LaunchChrome.URL), _chromium.Url)
                .WithPropertyExpression(nameof(LaunchChrome.Browser), "browser")
            .WithStep<SendKeysInElement>().WithOption(0)
                .WithPropertyExpression(nameof(SendKeysInElement.Browser), "browser")
                .WithPropertyValue(nameof(SendKeysInElement.SearchBy), ElementSearchBy.XPath)
                .WithPropertyValue(nameof(SendKeysInElement.SearchString), "//input[@id='name']")
                .WithPropertyValue(nameof(SendKeysInElement.Keys), "Alice")
            .WithStep<GetText>().WithOption(0)
                .WithPropertyExpression(nameof(GetText.Browser), "browser")
                .WithPropertyValue(nameof(GetText.SearchBy), ElementSearchBy.XPath)
                .WithPropertyValue(nameof(GetText.SearchString), "//input[@id='name']")
                .WithPropertyValue(nameof(GetText.TextType), WebTextType.Text)
                .WithPropertyExpression(nameof(GetText.Value), "text")
            .WithStep<GetText>().WithOption(0)
                .WithPropertyExpression(nameof(GetText.Browser), "browser")
                .WithPropertyValue(nameof(GetText.SearchBy), ElementSearchBy.XPath)
                .WithPropertyValue(nameof(GetText.SearchString), "//input[@id='name']")
                .WithPropertyValue(nameof(GetText.TextType), WebTextType.InnerText)
                .WithPropertyExpression(nameof(GetText.Value), "inner")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "text + \"|[\" + inner + \"]\"")
            .WithStep<CloseBrowser>().WithOption(0).WithPropertyExpression(nameof(CloseBrowser.Browser), "browser")
            .Build();

        var run = await RobotRun.RunAsync(script);

        // An input has no inner text; its typed text is its value.
        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal(new[] { "Alice|[]" }, run.Log);
    }

    [Fact]
    public async Task SaveFileByLinkCreatesTheFolderTheFileGoesInto()
    {
        var file = Path.Combine(Directory.CreateTempSubdirectory("save").FullName, "new", "orders.html");
        var script = new ScriptBuilder()
            .WithStep<SaveFileByLink>()
                .WithPropertyValue(nameof(SaveFileByLink.Link), _chromium.Url + "orders.html")
                .WithPropertyValue(nameof(SaveFileByLink.FilePath), file)
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal(Page, File.ReadAllText(file));
    }

    [Fact]
    public async Task SaveFileByLinkWithoutSchemeRequestsAndNamesTheFileFromTheHttpLink()
    {
        var folder = Directory.CreateTempSubdirectory("save").FullName;
        var script = new ScriptBuilder()
            .WithStep<SaveFileByLink>()
                .WithPropertyValue(nameof(SaveFileByLink.Link), _chromium.Url.Replace("http://127.0.0.1", "localhost") + "files/x.txt")
                .WithPropertyValue(nameof(SaveFileByLink.FilePath), folder)
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal(Page, File.ReadAllText(Path.Combine(folder, "x.txt")));
    }

    [Fact]
    public async Task ClickOnMissingElementEndsInElementNotFound()
    {
        var script = new ScriptBuilder()
            .WithScriptVariables("browser", typeof(WebBrowser))
            .WithStep<LaunchChrome>().WithOption(0)
                .WithPropertyValue(nameof(LaunchChrome.URL), _chromium.Url)
                .WithPropertyExpression(nameof(LaunchChrome.Browser), "browser")
            .WithStep<ClickElement>().WithOption(0)
                .WithPropertyExpression(nameof(ClickElement.Browser), "browser")
                .WithPropertyValue(nameof(ClickElement.SearchBy), ElementSearchBy.XPath)
                .WithPropertyValue(nameof(ClickElement.SearchString), "//button[@id='absent']")
                .WithPropertyValue(nameof(ClickElement.Timeout), 1)
            .WithStep<WriteLog>().WithPropertyValue(nameof(WriteLog.Text), "after")
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.Empty(run.Log);
        Assert.StartsWith("Element with given selector not found.: ", Assert.Single(run.Errors));
    }

    [Fact]
    public async Task PickerStartedByTheRecorderSaysSoInItsStartRequest()
    {
        // A pipe as 059 serves it for Chrome: chromeMessagingPipe_ and the user's name (\, - and . as _).
        var user = Environment.UserName.Replace("\\", "_").Replace("-", "_").Replace(".", "_");
        await using var pipe = new NamedPipeServerStream($"chromeMessagingPipe_{user}_picker", PipeDirection.InOut);
        var host = new PipeRequests();

        using var selector = ChromiumEventCatcher.StartSelector(true, BrowserType.Chrome);
        await pipe.WaitForConnectionAsync().WaitAsync(TimeSpan.FromSeconds(10));
        using var rpc = JsonRpc.Attach(pipe, host);
        using var start = JsonDocument.Parse(await host.Start.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        selector.Stop();

        Assert.Equal("True", start.RootElement.GetProperty("calledFromRecorder").GetString());
    }

    /// <summary>059's side of a picker's pipe: keeps the start request, and answers as the extension does.</summary>
    private sealed class PipeRequests
    {
        public TaskCompletionSource<string> Start { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public Task<string> ExecuteFunctionAsync(string functionJson)
        {
            using var request = JsonDocument.Parse(functionJson);
            var function = request.RootElement.GetProperty("function").GetString();
            if (function == "startEventCatcher") Start.TrySetResult(functionJson);
            return Task.FromResult(function == "checkForEvent" ? """{"message":"event not fired"}""" : """{"message":"complete"}""");
        }
    }
}
