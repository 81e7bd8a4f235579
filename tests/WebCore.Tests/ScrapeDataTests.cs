using System.Drawing;
using Web.Core;
using Web.Core.Extensions;
using Xunit;

namespace WebCore.Tests;

/// <summary>
/// A page of table rows; a "next" button that moves on until the last page, where it stays.
/// </summary>
internal sealed class PagedTableBrowser(string[][][] pages) : WebBrowser
{
    private int _page;

    private sealed class Node(string text, string tag, List<WebElement> children = null, Action click = null) : WebElement
    {
        public override string GetText() => text;
        public override string GetProperty(string propertyName) => propertyName == "tagName" ? tag : null;
        public override List<WebElement> GetChildElements() => children ?? new();
        public override void Click(int timeout_ms = 10000, CancellationToken ct = default) => click();
        public override void DoubleClick(int timeout_ms = 10000, CancellationToken ct = default) => throw new NotSupportedException();
        public override void Highlight(int duration_ms) => throw new NotSupportedException();
        public override void SendKeys(string text) => throw new NotSupportedException();
        public override void SelectOption() => throw new NotSupportedException();
        public override List<WebElement> All() => throw new NotSupportedException();
        public override Rectangle GetAbsolutePosition(int timeout_ms) => throw new NotSupportedException();
        public override string MemberCall(string customFunction) => throw new NotSupportedException();
    }

    public override List<WebElement> FindElements(string path, ElementSearchBy searchBy, int timeout_ms, Action CheckPauseOrCancelAction, CancellationToken ct = default) =>
        pages[_page].Select((row, i) => (WebElement)new Node(null, "TR",
            row.Select(cell => (WebElement)new Node(cell, i == 0 ? "TH" : "TD")).ToList())).ToList();

    public override WebElement FindElement(string path, ElementSearchBy searchBy, int timeout_ms, Action CheckPauseOrCancelAction, CancellationToken ct = default) =>
        new Node("Next", "BUTTON", click: () => _page = Math.Min(_page + 1, pages.Length - 1));

    public override void WaitLoad(CancellationToken ct = default, int timeout_ms = 10000) { }
    public override string URL => throw new NotSupportedException();
    public override void Navigate(string url, int timeout_ms) => throw new NotSupportedException();
    public override void GoBack(int timeout_ms) => throw new NotSupportedException();
    public override void GoForward(int timeout_ms) => throw new NotSupportedException();
    public override void RefreshPage(int timeout_ms) => throw new NotSupportedException();
    public override void Close() => throw new NotSupportedException();
    public override void CloseBrowser() => throw new NotSupportedException();
    public override string ExecuteJSCode(string jscode) => throw new NotSupportedException();
    public override string GetHTML() => throw new NotSupportedException();
    public override void CreateTab() => throw new NotSupportedException();
    public override void SwitchToTab(string tabTitle) => throw new NotSupportedException();
    public override IReadOnlyList<string> GetOpenedTabs() => throw new NotSupportedException();
}

public class ScrapeDataTests
{
    private static readonly string[][][] Pages =
    {
        new[] { new[] { "Name", "Price" }, new[] { "Tea", "3" }, new[] { "Milk", "2" } },
        new[] { new[] { "Name", "Price" }, new[] { "Bread", "1" } },
    };

    [Fact]
    public void TableIsReadPageAfterPageUntilTheNextButtonStopsChangingIt()
    {
        var table = new PagedTableBrowser(Pages).ScrapeDataFromPage("//table", 1000, "//button", 1000, CancellationToken.None, () => { }, int.MaxValue);

        Assert.Equal(new[] { "Name", "Price" }, table.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
        Assert.Equal(new[] { "Tea", "Milk", "Bread" }, table.Rows.Cast<System.Data.DataRow>().Select(r => (string)r["Name"]));
    }

    [Fact]
    public void ScrapingStopsAtMaxRows()
    {
        var table = new PagedTableBrowser(Pages).ScrapeDataFromPage("//table", 1000, "//button", 1000, CancellationToken.None, () => { }, 1);

        Assert.Equal("Tea", Assert.Single(table.Rows.Cast<System.Data.DataRow>())["Name"]);
    }
}
