using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace Web.Core.Extensions
{
    /// <summary>
    /// Table scraping over the <see cref="WebBrowser"/> element calls, page after page.
    /// </summary>
    public static class WebBrowserExtensions
    {
        /// <summary>
        /// Reads the rows of the table at <paramref name="xpath"/>; a first row of header cells names the columns.
        /// </summary>
        public static DataTable ScrapeDataFromPage(this WebBrowser browser, string xpath, int searchTableTimeout_ms,
            string nextPageXpath, int nextPageTimeout_ms, CancellationToken ct, Action checkPauseOrCancel, int maxRows)
        {
            var timeout = searchTableTimeout_ms;
            return Scrape(browser, nextPageXpath, nextPageTimeout_ms, ct, checkPauseOrCancel, maxRows, table =>
            {
                var rows = browser.FindElements($"{xpath}/tr | {xpath}/*/tr", ElementSearchBy.XPath, timeout, checkPauseOrCancel, ct) ?? new List<WebElement>();
                timeout = nextPageTimeout_ms;
                var cells = rows.Select(r => r.GetChildElements()).Where(c => c.Count > 0).ToList();
                if (cells.Count > 0 && cells[0].All(c => string.Equals(c.GetProperty("tagName"), "TH", StringComparison.OrdinalIgnoreCase)))
                {
                    foreach (var header in cells[0].Select(c => c.GetText()))
                    {
                        if (!table.Columns.Contains(header)) table.Columns.Add(header);
                    }
                    cells.RemoveAt(0);
                }
                return cells.Select(r => r.Select(c => c.GetText()).ToArray()).ToList();
            });
        }

        /// <summary>
        /// Reads the columns described by <paramref name="xmlString"/>
        /// (&lt;pointpath&gt;&lt;columns&gt;&lt;column name attrname xpath/&gt;...): each column's xpath finds its
        /// cells, whose attrname property is the value.
        /// </summary>
        public static DataTable ScrapeDataFromPage(this WebBrowser browser, string xmlString, string nextPageXpath,
            int nextPageTimeout_ms, CancellationToken ct, Action checkPauseOrCancel, int maxRows)
        {
            var columns = XDocument.Parse(xmlString).Descendants("column")
                .Select(c => (Name: (string)c.Attribute("name"), Attr: (string)c.Attribute("attrname"), XPath: (string)c.Attribute("xpath")))
                .ToList();
            return Scrape(browser, nextPageXpath, nextPageTimeout_ms, ct, checkPauseOrCancel, maxRows, table =>
            {
                foreach (var column in columns.Where(c => !table.Columns.Contains(c.Name)))
                {
                    table.Columns.Add(column.Name);
                }
                var values = columns
                    .Select(c => (browser.FindElements(c.XPath, ElementSearchBy.XPath, nextPageTimeout_ms, checkPauseOrCancel, ct) ?? new List<WebElement>())
                        .Select(e => e.GetProperty(c.Attr)).ToList())
                    .ToList();
                var count = values.Count == 0 ? 0 : values.Max(v => v.Count);
                return Enumerable.Range(0, count)
                    .Select(i => values.Select(v => i < v.Count ? v[i] : null).ToArray())
                    .ToList();
            });
        }

        /// <summary>
        /// Adds the rows of each page until <paramref name="maxRows"/>, no next-page element, or a page
        /// that repeats the one before (a next button that stays on the last page).
        /// </summary>
        private static DataTable Scrape(WebBrowser browser, string nextPageXpath, int nextPageTimeout_ms,
            CancellationToken ct, Action checkPauseOrCancel, int maxRows, Func<DataTable, List<string[]>> readPage)
        {
            var table = new DataTable();
            List<string[]> previous = null;
            while (true)
            {
                checkPauseOrCancel?.Invoke();
                var rows = readPage(table);
                if (previous != null && rows.Count == previous.Count && rows.Zip(previous).All(p => p.First.SequenceEqual(p.Second)))
                {
                    return table;
                }
                foreach (var row in rows)
                {
                    if (table.Rows.Count >= maxRows) return table;
                    while (table.Columns.Count < row.Length) table.Columns.Add($"Column{table.Columns.Count}");
                    table.Rows.Add(row);
                }
                previous = rows;

                if (string.IsNullOrEmpty(nextPageXpath) || table.Rows.Count >= maxRows) return table;
                var next = browser.FindElement(nextPageXpath, ElementSearchBy.XPath, nextPageTimeout_ms, checkPauseOrCancel, ct);
                if (next == null) return table;
                next.Click(nextPageTimeout_ms, ct);
                browser.WaitLoad(ct, nextPageTimeout_ms);
            }
        }
    }
}
