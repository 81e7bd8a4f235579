using FlaUI.Core.AutomationElements;
using FlaUI.Core.Definitions;

namespace Activities.Desktop.Core
{
    /// <summary>
    /// What the desktop activities read from a UI Automation element: its attributes by name, its text, its
    /// window and its XPath.
    /// </summary>
    internal static class FlaUIAutomationElementExtension
    {
        private static readonly Dictionary<string, Func<AutomationElement, object>> Attributes = new()
        {
            [nameof(AutomationElement.Name)] = element => element.Name,
            [nameof(AutomationElement.ControlType)] = element => element.ControlType,
            [nameof(AutomationElement.IsEnabled)] = element => element.IsEnabled,
            [nameof(AutomationElement.IsOffscreen)] = element => element.IsOffscreen,
            [nameof(AutomationElement.BoundingRectangle)] = element => element.BoundingRectangle
        };

        public static IEnumerable<string> AllArgumentNames => Attributes.Keys;

        /// <summary>
        /// Null for a name the element has no attribute by.
        /// </summary>
        public static AutomationElementAttribute GetElementAttributeByName(this AutomationElement element, string name)
            => Attributes.TryGetValue(name, out var read) ? new AutomationElementAttribute(name, () => read(element)?.ToString()) : null;

        /// <summary>
        /// The Value pattern's text, else the name.
        /// </summary>
        public static string GetText(this AutomationElement element)
            => element.Patterns.Value.PatternOrDefault?.Value ?? element.Name;

        /// <summary>
        /// The nearest window above the element, or null.
        /// </summary>
        public static AutomationElement GetParentWindow(this AutomationElement element)
        {
            var parent = element.Parent;
            while (parent is not null && parent.ControlType != ControlType.Window)
                parent = parent.Parent;
            return parent;
        }

        /// <summary>
        /// /ControlType[@Name='..'] steps below the desktop down to the element (callers pass false or null;
        /// the path is the same). A name with an apostrophe is written as an XPath string literal that keeps it.
        /// </summary>
        public static string GetXPathToElement(this AutomationElement element, bool? fromDesktop = null)
            => element.Parent is null ? string.Empty : element.Parent.GetXPathToElement(fromDesktop) + $"/{element.ControlType}[@Name={ToXPathLiteral(element.Name)}]";

        private static string ToXPathLiteral(string value)
            => value?.Contains('\'') != true ? $"'{value}'"
                : !value.Contains('"') ? $"\"{value}\""
                : "concat('" + value.Replace("'", "', \"'\", '") + "')";
    }

    internal static class LevenshtaineSearch
    {
        /// <summary>
        /// The rectangle whose text is nearest to <paramref name="text"/> in edits; empty when there is none.
        /// </summary>
        public static System.Drawing.Rectangle Search(Dictionary<System.Drawing.Rectangle, string> texts, string text, bool ignoreCase)
            => texts.OrderBy(pair => Distance(ignoreCase ? pair.Value.ToLowerInvariant() : pair.Value, ignoreCase ? text.ToLowerInvariant() : text))
                .Select(pair => pair.Key).FirstOrDefault();

        private static int Distance(string a, string b)
        {
            var row = Enumerable.Range(0, b.Length + 1).ToArray();
            for (var i = 1; i <= a.Length; i++)
            {
                var previous = row[0];
                row[0] = i;
                for (var j = 1; j <= b.Length; j++)
                {
                    var current = row[j];
                    row[j] = Math.Min(Math.Min(row[j] + 1, row[j - 1] + 1), previous + (a[i - 1] == b[j - 1] ? 0 : 1));
                    previous = current;
                }
            }
            return row[b.Length];
        }
    }

    internal static class ScrapingDataHelper
    {
        /// <summary>
        /// One column per &lt;column name=".." xpath=".."/&gt; of the wizard's XML; row n holds the text of each
        /// column's n-th element found, at most <paramref name="maxRows"/> rows.
        /// </summary>
        public static async Task<System.Data.DataTable> ScrapeDataFromPageAsync(string xml, CancellationToken cancellationToken, Action checkPauseOrCancel, WindowsDesktopProvider provider, int maxRows)
        {
            var table = new System.Data.DataTable();
            var columns = new List<List<string>>();
            foreach (var column in System.Xml.Linq.XDocument.Parse(xml).Descendants("column"))
            {
                checkPauseOrCancel();
                table.Columns.Add((string)column.Attribute("name"));
                var elements = await provider.GetElementsByXPathAsync((string)column.Attribute("xpath"), cancellationToken).ConfigureAwait(false);
                columns.Add(elements.Take(maxRows).Select(element => element.GetText()).ToList());
            }
            for (var row = 0; row < columns.Select(texts => texts.Count).DefaultIfEmpty().Max(); row++)
            {
                checkPauseOrCancel();
                table.Rows.Add(columns.Select(texts => row < texts.Count ? texts[row] : null).ToArray<object>());
            }
            return table;
        }
    }
}
