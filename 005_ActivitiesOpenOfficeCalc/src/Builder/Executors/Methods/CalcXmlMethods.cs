using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Activities.OpenOffice.Calc.Builder.Types;
using Activities.OpenOffice.Calc.Converters;

namespace Activities.OpenOffice.Calc.Builder.Executors.Methods;

/// <summary>
/// Reading and changing the sheets, rows and cells of a spreadsheet content part
/// (office:spreadsheet / table:table / table:table-row / table:table-cell). Row and column
/// indexes are 0-based positions of child elements.
/// </summary>
public static class CalcXmlMethods
{
    private static readonly XNamespace Office = "urn:oasis:names:tc:opendocument:xmlns:office:1.0";
    private static readonly XNamespace Table = "urn:oasis:names:tc:opendocument:xmlns:table:1.0";
    private static readonly XNamespace Text = "urn:oasis:names:tc:opendocument:xmlns:text:1.0";

    /// <summary>Attributes that hold a typed cell value beside its text.</summary>
    private static readonly XName[] ValueAttributes =
    {
        Office + "value", Office + "date-value", Office + "time-value", Office + "boolean-value", Office + "currency", Office + "string-value",
    };

    public static XmlNamespaceManager InitializeXmlNamespaceManager(this XNode node)
    {
        var manager = new XmlNamespaceManager(new NameTable());
        manager.AddNamespace("office", Office.NamespaceName);
        manager.AddNamespace("table", Table.NamespaceName);
        manager.AddNamespace("text", Text.NamespaceName);
        return manager;
    }

    public static IEnumerable<XElement> GetTableNodes(this XNode node, XmlNamespaceManager manager) =>
        node.XPathSelectElements("//office:spreadsheet/table:table", manager);

    /// <summary>
    /// The sheet with the given name; a null name gives the first sheet.
    /// </summary>
    public static XElement GetSheet(this XDocument document, string? sheetName) =>
        document.Descendants(Table + "table")
            .First(t => sheetName == null || (string?)t.Attribute(Table + "name") == sheetName);

    public static bool IsDocumentHasSheet(this XDocument document, string sheetName) =>
        document.Descendants(Table + "table").Any(t => (string?)t.Attribute(Table + "name") == sheetName);

    /// <summary>
    /// Rows of a sheet, or cells of a row.
    /// </summary>
    public static List<XElement> GetElements(this XElement element) =>
        element.Elements()
            .Where(e => e.Name == Table + "table-row" || e.Name == Table + "table-cell" || e.Name == Table + "covered-table-cell")
            .ToList();

    public static bool RowExists(this XDocument document, int rowNumber, string? sheetName) =>
        document.GetSheet(sheetName).GetElements().Count > rowNumber;

    public static bool CellExists(this XDocument document, int rowNumber, int columnNumber, string? sheetName) =>
        document.RowExists(rowNumber, sheetName)
        && document.GetSheet(sheetName).GetElements()[rowNumber].GetElements().Count > columnNumber;

    /// <summary>
    /// Adds an empty row at the end of the sheet, or a copy of the given row just before it.
    /// </summary>
    public static void AddNewRow(this XElement sheet, XElement? rowToCopy = null)
    {
        if (rowToCopy != null)
        {
            rowToCopy.AddBeforeSelf(new XElement(rowToCopy));
        }
        else
        {
            sheet.Add(new XElement(Table + "table-row"));
        }
    }

    /// <summary>
    /// Adds an empty text cell at the end of the row with the given index, or a copy of the
    /// given cell just before it.
    /// </summary>
    public static void AddNewCell(this int rowNumber, XElement sheet, XElement? cellToCopy = null)
    {
        if (cellToCopy != null)
        {
            cellToCopy.AddBeforeSelf(new XElement(cellToCopy));
        }
        else
        {
            sheet.GetElements()[rowNumber].Add(
                new XElement(Table + "table-cell", new XAttribute(Office + "value-type", "string"), new XElement(Text + "p")));
        }
    }

    /// <summary>
    /// The repeat count of a row or cell; 0 when it is not repeated.
    /// </summary>
    public static int GetRepeats(this XElement element) =>
        (int?)(element.Attribute(Table + "number-rows-repeated") ?? element.Attribute(Table + "number-columns-repeated")) ?? 0;

    public static void SetRepeats(this XElement element, int repeats) =>
        element.SetAttributeValue(Table + (element.Name == Table + "table-row" ? "number-rows-repeated" : "number-columns-repeated"), repeats);

    public static void RemoveRepeatAttribute(this XElement element)
    {
        element.Attribute(Table + "number-rows-repeated")?.Remove();
        element.Attribute(Table + "number-columns-repeated")?.Remove();
    }

    /// <summary>
    /// Makes the cell a text cell: typed values are dropped and an empty paragraph is added when
    /// the cell has none, so its text can be written.
    /// </summary>
    public static void ReplaceCellValueTypeToString(this XElement cell)
    {
        foreach (var attribute in cell.Attributes().Where(a => ValueAttributes.Contains(a.Name) || a.Name.LocalName == "value-type").ToList())
        {
            attribute.Remove();
        }

        cell.SetAttributeValue(Office + "value-type", "string");

        if (!cell.Elements(Text + "p").Any())
        {
            cell.Add(new XElement(Text + "p"));
        }
    }

    /// <summary>
    /// Cells of a sheet that hold a value or text; repeated rows and cells are counted in the
    /// indexes, empty ones are left out.
    /// </summary>
    public static List<CalcCell> GetSheet(this XElement sheet)
    {
        var cells = new List<CalcCell>();
        var rowIndex = 0;

        foreach (var row in sheet.GetElements())
        {
            var rowRepeats = Math.Max(1, row.GetRepeats());
            var filledCells = new List<(XElement Cell, int ColumnIndex)>();
            var columnIndex = 0;

            foreach (var cell in row.GetElements())
            {
                var columnRepeats = Math.Max(1, cell.GetRepeats());
                if (HasContent(cell))
                {
                    filledCells.AddRange(Enumerable.Range(columnIndex, columnRepeats).Select(c => (cell, c)));
                }

                columnIndex += columnRepeats;
            }

            // A repeated row is read once per repeat, but only if it holds anything.
            for (var i = 0; filledCells.Count > 0 && i < rowRepeats; i++)
            {
                foreach (var (cell, column) in filledCells)
                {
                    var calcCell = ReadCell(cell, column);
                    calcCell.RowIndex = rowIndex + i;
                    cells.Add(calcCell);
                }
            }

            rowIndex += rowRepeats;
        }

        return cells;
    }

    public static XElement InitializeNodeStringValue(this XElement cell, string stringValue) =>
        SetValue(cell, "string", stringValue);

    public static XElement InitializeNodeFloatValue(this XElement cell, double value, string stringValue) =>
        SetValue(cell, "float", stringValue, new XAttribute(Office + "value", value.ToString(CultureInfo.InvariantCulture)));

    public static XElement InitializeNodeDateValue(this XElement cell, DateTime value, string stringValue) =>
        SetValue(cell, "date", stringValue, new XAttribute(Office + "date-value", value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)));

    /// <summary>
    /// The time is stored as an ISO duration; a clock time such as "14:30" is converted.
    /// </summary>
    public static XElement InitializeNodeTimeValue(this XElement cell, string value, string stringValue)
    {
        if (!value.StartsWith("PT", StringComparison.Ordinal))
        {
            CalcTimeConverter.TryConvertStringToCalcTime(value, out value);
        }

        return SetValue(cell, "time", stringValue, new XAttribute(Office + "time-value", value));
    }

    public static XElement InitializeNodeCurrencyValue(this XElement cell, double value, string stringValue, string currency) =>
        SetValue(cell, "currency", stringValue,
            new XAttribute(Office + "value", value.ToString(CultureInfo.InvariantCulture)),
            new XAttribute(Office + "currency", currency));

    public static XElement InitializeNodeProcentageValue(this XElement cell, double value, string stringValue) =>
        SetValue(cell, "percentage", stringValue, new XAttribute(Office + "value", value.ToString(CultureInfo.InvariantCulture)));

    private static XElement SetValue(XElement cell, string valueType, string stringValue, params XAttribute[] valueAttributes)
    {
        cell.SetAttributeValue(Office + "value-type", valueType);
        cell.Add(valueAttributes);
        cell.Add(new XElement(Text + "p", stringValue));
        return cell;
    }

    private static bool HasContent(XElement cell) =>
        cell.Attribute(Office + "value-type") != null || cell.Elements(Text + "p").Any(p => p.Value.Length > 0);

    /// <summary>
    /// A cell model typed by office:value-type: float, percentage and currency give double, date
    /// gives DateTime, time gives the ISO duration text; other types hold text only.
    /// </summary>
    private static CalcCell ReadCell(XElement cell, int columnIndex)
    {
        var type = (string?)cell.Attribute(Office + "value-type") ?? "string";
        var text = string.Join(Environment.NewLine, cell.Elements(Text + "p").Select(p => p.Value));

        CalcCell result = type switch
        {
            "float" or "percentage" or "currency" => new CalcCell<double>
            {
                Value = double.Parse((string?)cell.Attribute(Office + "value") ?? "0", CultureInfo.InvariantCulture),
                CurrencyValue = (string?)cell.Attribute(Office + "currency"),
            },
            "date" => new CalcCell<DateTime>
            {
                Value = DateTime.Parse((string?)cell.Attribute(Office + "date-value") ?? text, CultureInfo.InvariantCulture),
            },
            "time" => new CalcCell<string> { Value = (string?)cell.Attribute(Office + "time-value") },
            _ => new CalcCell(),
        };

        result.Type = type;
        result.StringValue = text;
        result.ColumnIndex = columnIndex;
        return result;
    }
}
