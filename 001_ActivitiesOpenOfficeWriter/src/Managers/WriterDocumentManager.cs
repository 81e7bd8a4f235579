using System;
using System.Data;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Collections.Generic;

namespace Activities.OpenOffice.Writer.Managers
{
    /// <summary>
    /// Reads and changes the body of an ODF text document (content.xml): paragraphs and headings
    /// directly under office:text, and table:table elements. The first row of a table holds the
    /// column names.
    /// </summary>
    public static class WriterDocumentManager
    {
        private static readonly XNamespace Office = "urn:oasis:names:tc:opendocument:xmlns:office:1.0";
        private static readonly XNamespace Text = "urn:oasis:names:tc:opendocument:xmlns:text:1.0";
        private static readonly XNamespace Table = "urn:oasis:names:tc:opendocument:xmlns:table:1.0";

        private const string ParagraphsXPath = "/office:document-content/office:body/office:text/*[self::text:p or self::text:h]";

        public static XmlNamespaceManager InitializeXmlNamespaceManager(XDocument document)
        {
            var manager = new XmlNamespaceManager(new NameTable());
            manager.AddNamespace("office", Office.NamespaceName);
            manager.AddNamespace("text", Text.NamespaceName);
            manager.AddNamespace("table", Table.NamespaceName);
            return manager;
        }

        public static List<XElement> GetParagraphNodes(XDocument document, XmlNamespaceManager manager) =>
            document.XPathSelectElements(ParagraphsXPath, manager).ToList();

        public static string GetAllText(IEnumerable<XElement> paragraphs) =>
            string.Join(Environment.NewLine, paragraphs.Select(GetParagraphText));

        /// <summary>
        /// Replaces all paragraphs with one paragraph per line of the text, at the place of the
        /// first old paragraph (or at the end of the body when there was none).
        /// </summary>
        public static void OverwriteAllParagraphs(XDocument document, XmlNamespaceManager manager, string text)
        {
            var oldParagraphs = GetParagraphNodes(document, manager);
            var newParagraphs = text.Split('\n').Select(line => new XElement(Text + "p", line.TrimEnd('\r'))).ToArray();

            if (oldParagraphs.Count > 0)
            {
                oldParagraphs[0].AddBeforeSelf(newParagraphs);
                oldParagraphs.ForEach(p => p.Remove());
            }
            else
            {
                GetBody(document, manager).Add(newParagraphs);
            }
        }

        public static List<DataTable> GetDataTables(XDocument document, XmlNamespaceManager manager)
        {
            var result = new List<DataTable>();

            foreach (var tableNode in document.XPathSelectElements("//office:text//table:table", manager))
            {
                var rows = tableNode.Descendants(Table + "table-row")
                    .Where(r => r.Ancestors(Table + "table").First() == tableNode)
                    .Select(ReadRow)
                    .ToList();

                var dataTable = new DataTable((string?)tableNode.Attribute(Table + "name") ?? string.Empty);
                var header = rows.FirstOrDefault() ?? new List<string>();
                var columnCount = rows.Count == 0 ? 0 : rows.Max(r => r.Count);

                for (var i = 0; i < columnCount; i++)
                {
                    var name = i < header.Count ? header[i] : string.Empty;
                    // Empty or repeated header texts get the default column name.
                    if (string.IsNullOrEmpty(name) || dataTable.Columns.Contains(name))
                    {
                        name = $"Column{i + 1}";
                    }
                    dataTable.Columns.Add(name);
                }

                foreach (var row in rows.Skip(1))
                {
                    dataTable.Rows.Add(row.Cast<object>().ToArray());
                }

                result.Add(dataTable);
            }

            return result;
        }

        /// <summary>
        /// Appends each data table to the end of the body as a table whose first row holds the
        /// column names; all cells are written as strings.
        /// </summary>
        public static void WriteDataTablesToXml(XDocument document, XmlNamespaceManager manager, IEnumerable<DataTable> tables)
        {
            var body = GetBody(document, manager);
            var tableCount = document.Descendants(Table + "table").Count();

            foreach (var dataTable in tables)
            {
                tableCount++;
                var name = string.IsNullOrEmpty(dataTable.TableName) ? $"Table{tableCount}" : dataTable.TableName;

                var tableNode = new XElement(Table + "table",
                    new XAttribute(Table + "name", name),
                    new XElement(Table + "table-column", new XAttribute(Table + "number-columns-repeated", Math.Max(1, dataTable.Columns.Count))),
                    CreateRow(dataTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));

                foreach (DataRow row in dataTable.Rows)
                {
                    tableNode.Add(CreateRow(row.ItemArray.Select(v => Convert.ToString(v) ?? string.Empty)));
                }

                body.Add(tableNode);
            }
        }

        private static XElement GetBody(XDocument document, XmlNamespaceManager manager) =>
            document.XPathSelectElement("/office:document-content/office:body/office:text", manager)
            ?? throw new InvalidOperationException("office:text");

        private static XElement CreateRow(IEnumerable<string> values) =>
            new(Table + "table-row", values.Select(v =>
                new XElement(Table + "table-cell", new XAttribute(Office + "value-type", "string"), new XElement(Text + "p", v))));

        /// <summary>
        /// Cell texts of a row; a cell repeated with table:number-columns-repeated counts as many
        /// cells.
        /// </summary>
        private static List<string> ReadRow(XElement row)
        {
            var values = new List<string>();

            foreach (var cell in row.Elements().Where(e => e.Name == Table + "table-cell" || e.Name == Table + "covered-table-cell"))
            {
                var text = string.Join(Environment.NewLine, cell.Elements(Text + "p").Select(GetParagraphText));
                var repeat = (int?)cell.Attribute(Table + "number-columns-repeated") ?? 1;
                values.AddRange(Enumerable.Repeat(text, repeat));
            }

            // Trailing empty cells (often one large repeated filler cell) are dropped.
            while (values.Count > 0 && values[^1].Length == 0)
            {
                values.RemoveAt(values.Count - 1);
            }

            return values;
        }

        /// <summary>
        /// Paragraph text with text:s (spaces), text:tab and text:line-break expanded.
        /// </summary>
        private static string GetParagraphText(XElement paragraph) =>
            string.Concat(paragraph.Nodes().Select(node => node switch
            {
                XText t => t.Value,
                XElement e when e.Name == Text + "s" => new string(' ', (int?)e.Attribute(Text + "c") ?? 1),
                XElement e when e.Name == Text + "tab" => "\t",
                XElement e when e.Name == Text + "line-break" => "\n",
                XElement e => GetParagraphText(e),
                _ => string.Empty
            }));
    }
}
