// Stands in for Word's Tables, Table, Rows, Columns and Cells COM objects over DocumentFormat.OpenXml
// tables. Cell indexes are 1-based positions in the row, as Word counts them; the cells under a
// vertical merge are not listed.
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Microsoft.Office.Interop.Word
{
    public class Tables : WordCollection<Table>
    {
        private readonly List<Table> _tables;
        internal Tables(Document document, IEnumerable<W.Table> tables) => _tables = tables.Select(t => new Table(document, t)).ToList();
        internal override IList<Table> Items => _tables;
    }

    public class Table
    {
        internal Table(Document document, W.Table element)
        {
            Document = document;
            Element = element;
        }

        internal Document Document { get; }
        internal W.Table Element { get; }
        internal IEnumerable<W.TableRow> RowElements => Element.Elements<W.TableRow>();

        public Range Range => new(Document, Element);
        public Rows Rows => new(this);
        public Columns Columns => new(this);
    }

    public class Rows : WordCollection<Row>
    {
        private readonly Table _table;
        internal Rows(Table table) => _table = table;
        internal override IList<Row> Items => _table.RowElements.Select(r => new Row(r)).ToList();

        /// <summary> Adds an empty row, formatted like BeforeRow, above it. </summary>
        public Row Add(object BeforeRow)
        {
            var before = ((Row)BeforeRow).Element;
            var row = (W.TableRow)before.CloneNode(true);
            foreach (var cell in row.Elements<W.TableCell>())
                Range.Fill(cell, string.Empty);
            before.InsertBeforeSelf(row);
            return new Row(row);
        }
    }

    public class Row
    {
        internal Row(W.TableRow element) => Element = element;
        internal W.TableRow Element { get; }
        public void Delete() => Element.Remove();
    }

    public class Columns : WordCollection<Column>
    {
        private readonly Table _table;
        internal Columns(Table table) => _table = table;

        private List<W.GridColumn> Grid => _table.Element.GetFirstChild<W.TableGrid>()?.Elements<W.GridColumn>().ToList() ?? new();

        internal override IList<Column> Items => Enumerable.Range(1, Math.Max(Grid.Count, _table.RowElements.Select(r => r.Elements<W.TableCell>().Count()).DefaultIfEmpty().Max()))
            .Select(i => new Column(_table, i)).ToList();

        /// <summary> Adds an empty column, formatted like BeforeColumn, to its left. </summary>
        public Column Add(object BeforeColumn)
        {
            int index = ((Column)BeforeColumn).Index;
            foreach (var cell in _table.RowElements.Select(r => r.Elements<W.TableCell>().ElementAtOrDefault(index - 1)).Where(c => c is not null))
            {
                var copy = (W.TableCell)cell.CloneNode(true);
                Range.Fill(copy, string.Empty);
                cell.InsertBeforeSelf(copy);
            }
            var gridColumn = Grid.ElementAtOrDefault(index - 1);
            gridColumn?.InsertBeforeSelf(gridColumn.CloneNode(true));
            return new Column(_table, index);
        }

        /// <summary> Gives every column the same share of the table's width. </summary>
        public void DistributeWidth()
        {
            var grid = Grid;
            if (grid.Count == 0)
                return;
            var width = (grid.Sum(g => int.TryParse(g.Width?.Value, out var w) ? w : 0) / grid.Count).ToString();
            grid.ForEach(g => g.Width = width);
            foreach (var cellWidth in _table.RowElements.SelectMany(r => r.Elements<W.TableCell>()).Select(c => c.TableCellProperties?.TableCellWidth).Where(w => w is not null))
            {
                cellWidth.Width = width;
                cellWidth.Type = W.TableWidthUnitValues.Dxa;
            }
        }
    }

    public class Column
    {
        private readonly Table _table;

        internal Column(Table table, int index)
        {
            _table = table;
            Index = index;
        }

        internal int Index { get; }

        public void Delete()
        {
            foreach (var cell in _table.RowElements.Select(r => r.Elements<W.TableCell>().ElementAtOrDefault(Index - 1)).ToList())
                cell?.Remove();
            _table.Element.GetFirstChild<W.TableGrid>()?.Elements<W.GridColumn>().ElementAtOrDefault(Index - 1)?.Remove();
        }
    }

    public class Cells : WordCollection<Cell>
    {
        private readonly List<Cell> _cells;

        internal Cells(Document document, OpenXmlElement table) => _cells = table.Elements<W.TableRow>()
            .SelectMany((row, r) => row.Elements<W.TableCell>().Select((cell, c) => (cell, c)).Where(x => !UnderVerticalMerge(x.cell))
                .Select(x => new Cell(document, x.cell, r + 1, x.c + 1)))
            .ToList();

        internal override IList<Cell> Items => _cells;

        private static bool UnderVerticalMerge(W.TableCell cell) =>
            cell.TableCellProperties?.VerticalMerge is { } merge && merge.Val?.Value != W.MergedCellValues.Restart;
    }

    public class Cell
    {
        internal Cell(Document document, W.TableCell element, int rowIndex, int columnIndex)
        {
            Range = new Range(document, element);
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        public Range Range { get; }
        public int RowIndex { get; }
        public int ColumnIndex { get; }
        public Application Application => Range.Application;

        public void Select() => Application.Selection = Range;
    }
}
