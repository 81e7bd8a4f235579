// Stands in for Excel's Worksheet, Range, Names and formatting COM objects, on ClosedXML sheets.
using System.Collections;
using System.Runtime.InteropServices;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public class Worksheet
    {
        internal Worksheet(Workbook workbook, IXLWorksheet sheet)
        {
            Parent = workbook;
            Sheet = sheet;
        }

        internal IXLWorksheet Sheet { get; }
        public Workbook Parent { get; }
        public Application Application => Parent.Application;
        public int Index => Sheet.Position;
        public bool ProtectContents => Sheet.IsProtected;

        public string Name
        {
            get => Sheet.Name;
            set => Sheet.Name = value;
        }

        public Range Cells => new(this, Sheet.Range(1, 1, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber));

        /// <summary> From A1 (like Excel's UsedRange when the data starts there) to the last used cell. </summary>
        public Range UsedRange
        {
            get
            {
                var last = Sheet.LastCellUsed(XLCellsUsedOptions.Contents);
                var first = Sheet.FirstCellUsed(XLCellsUsedOptions.Contents);
                return last == null ? new Range(this, Sheet.Range("A1"))
                    : new Range(this, Sheet.Range(first.Address.RowNumber, first.Address.ColumnNumber, last.Address.RowNumber, last.Address.ColumnNumber));
            }
        }

        /// <summary> A1 text ("A1", "A1:C3", "B:B", a defined name) or two corner cells. </summary>
        public Range get_Range(object Cell1, object Cell2 = null)
        {
            if (Cell2 != null)
            {
                var a = Cell1 as Range ?? get_Range(Cell1);
                var b = Cell2 as Range ?? get_Range(Cell2);
                return new Range(this, Normal(Sheet.Range(a.Row, a.Column, b.Row + b.Rows.Count - 1, b.Column + b.Columns.Count - 1)));
            }
            var text = Convert.ToString(Cell1);
            try
            {
                if (Parent.Book.DefinedNames.TryGetValue(text, out var name) || Sheet.DefinedNames.TryGetValue(text, out name))
                    return new Range(this, name.Ranges.First());
                var range = Sheet.Range(text);
                return range != null ? new Range(this, Normal(range)) : throw new ArgumentException(text);
            }
            catch (Exception e) when (e is not COMException)
            {
                throw new COMException("Exception from HRESULT: 0x800A03EC", unchecked((int)0x800A03EC));
            }
        }

        /// <summary> Like Excel, a reversed address ("A5:B4") is the same range the right way round ("A4:B5"). </summary>
        private IXLRange Normal(IXLRange range)
        {
            IXLAddress a = range.RangeAddress.FirstAddress, b = range.RangeAddress.LastAddress;
            return Sheet.Range(Math.Min(a.RowNumber, b.RowNumber), Math.Min(a.ColumnNumber, b.ColumnNumber), Math.Max(a.RowNumber, b.RowNumber), Math.Max(a.ColumnNumber, b.ColumnNumber));
        }

        public void Activate() => Parent.ActiveSheet = this;
        public void Select() => Activate();

        public void Delete() => Sheet.Delete();

        /// <summary> Copies the sheet into the workbook of Before/After (another open book too), at that place. </summary>
        public void Copy(object Before = null, object After = null)
        {
            var target = (Before ?? After) as Worksheet;
            var book = target?.Parent ?? Parent;
            var n = 2;
            while (book.Book.Worksheets.Contains($"{Name} ({n})")) n++;
            var copy = Sheet.CopyTo(book.Book, $"{Name} ({n})", After is Worksheet a ? a.Index + 1 : target?.Index ?? Index);
            book.ActiveSheet = new Worksheet(book, copy);
        }

        public void Move(object Before = null, object After = null) =>
            Sheet.Position = After is Worksheet a ? Math.Min(a.Index + (a.Index < Index ? 1 : 0), Parent.Book.Worksheets.Count) : ((Worksheet)Before).Index - (((Worksheet)Before).Index > Index ? 1 : 0);

        public void Protect(object Password = null, object DrawingObjects = null, object Contents = null, object Scenarios = null,
            object UserInterfaceOnly = null, object AllowFormattingCells = null, object AllowFormattingColumns = null,
            object AllowFormattingRows = null, object AllowInsertingColumns = null, object AllowInsertingRows = null,
            object AllowInsertingHyperlinks = null, object AllowDeletingColumns = null, object AllowDeletingRows = null,
            object AllowSorting = null, object AllowFiltering = null, object AllowUsingPivotTables = null)
        {
            var allowed = XLSheetProtectionElements.SelectEverything;
            void Allow(object flag, XLSheetProtectionElements element) { if (flag is true) allowed |= element; }
            Allow(AllowFormattingCells, XLSheetProtectionElements.FormatCells);
            Allow(AllowFormattingColumns, XLSheetProtectionElements.FormatColumns);
            Allow(AllowFormattingRows, XLSheetProtectionElements.FormatRows);
            Allow(AllowInsertingColumns, XLSheetProtectionElements.InsertColumns);
            Allow(AllowInsertingRows, XLSheetProtectionElements.InsertRows);
            Allow(AllowInsertingHyperlinks, XLSheetProtectionElements.InsertHyperlinks);
            Allow(AllowDeletingColumns, XLSheetProtectionElements.DeleteColumns);
            Allow(AllowDeletingRows, XLSheetProtectionElements.DeleteRows);
            Allow(AllowSorting, XLSheetProtectionElements.Sort);
            Allow(AllowFiltering, XLSheetProtectionElements.AutoFilter);
            Allow(AllowUsingPivotTables, XLSheetProtectionElements.PivotTables);
            Sheet.Protect(Convert.ToString(Password), XLProtectionAlgorithm.Algorithm.SHA512, allowed);
        }

        /// <summary> A wrong password fails as in Excel ("The password you supplied is not correct"). </summary>
        public void Unprotect(object Password = null)
        {
            try
            {
                Sheet.Unprotect(Convert.ToString(Password));
            }
            catch (ArgumentException)
            {
                throw new COMException("The password you supplied is not correct.", unchecked((int)0x800A03EC));
            }
        }
    }

    public class Range : IEnumerable
    {
        private readonly int _mode; // 0 cells, 1 rows, 2 columns

        internal Range(Worksheet worksheet, IXLRange range, int mode = 0)
        {
            Worksheet = worksheet;
            XL = range;
            _mode = mode;
        }

        internal IXLRange XL { get; }
        public Worksheet Worksheet { get; }
        public Application Application => Worksheet.Application;
        public int Row => XL.RangeAddress.FirstAddress.RowNumber;
        public int Column => XL.RangeAddress.FirstAddress.ColumnNumber;
        public Range Rows => new(Worksheet, XL, 1);
        public Range Columns => new(Worksheet, XL, 2);
        public Range Cells => new(Worksheet, XL);
        public int Count => _mode switch { 1 => XL.RowCount(), 2 => XL.ColumnCount(), _ => XL.RowCount() * XL.ColumnCount() };
        public string Address => get_Address();

        /// <summary> "$A$1:$B$2", or "A1:B2" with both switches false; one cell gives one address. </summary>
        public string get_Address(object RowAbsolute = null, object ColumnAbsolute = null)
        {
            var fixedAddress = !(RowAbsolute is false && ColumnAbsolute is false);
            string Text(IXLAddress a) => fixedAddress ? a.ToStringFixed(XLReferenceStyle.A1) : a.ToString();
            var range = XL.RangeAddress;
            return range.FirstAddress.Equals(range.LastAddress) ? Text(range.FirstAddress) : Text(range.FirstAddress) + ":" + Text(range.LastAddress);
        }
        public Range EntireRow => new(Worksheet, Worksheet.Sheet.Range(Row, 1, Row + XL.RowCount() - 1, XLHelper.MaxColumnNumber), 1);
        public Range EntireColumn => new(Worksheet, Worksheet.Sheet.Range(1, Column, XLHelper.MaxRowNumber, Column + XL.ColumnCount() - 1), 2);

        /// <summary> Cells[row, column], one-based from this range's top-left cell (Rows[i]/Columns[i] with one index). </summary>
        public Range this[object RowIndex, object ColumnIndex = null]
        {
            get
            {
                var r = Convert.ToInt32(RowIndex);
                if (ColumnIndex == null && _mode == 1)
                    return new Range(Worksheet, XL.Row(r).AsRange());
                if (ColumnIndex == null && _mode == 2)
                    return new Range(Worksheet, XL.Column(r).AsRange());
                var c = ColumnIndex == null ? 1 : ColumnIndex is string letters ? XLHelper.GetColumnNumberFromLetter(letters) : Convert.ToInt32(ColumnIndex);
                return new Range(Worksheet, Worksheet.Sheet.Cell(Row + r - 1, Column + c - 1).AsRange());
            }
        }

        /// <summary> One cell: its value (numbers as double, dates as OLE dates); more: a one-based object[,]. </summary>
        public object Value2
        {
            get
            {
                if (XL.RowCount() == 1 && XL.ColumnCount() == 1)
                    return ToValue(XL.FirstCell().Value);
                var values = (object[,])Array.CreateInstance(typeof(object), new[] { XL.RowCount(), XL.ColumnCount() }, new[] { 1, 1 });
                foreach (var cell in XL.Cells(false))
                    values[cell.Address.RowNumber - Row + 1, cell.Address.ColumnNumber - Column + 1] = ToValue(cell.Value);
                return values;
            }
            set
            {
                if (value is object[,] values)
                {
                    for (int i = 0; i < values.GetLength(0); i++)
                        for (int j = 0; j < values.GetLength(1); j++)
                            SetCell(Worksheet.Sheet.Cell(Row + i, Column + j), values[i + values.GetLowerBound(0), j + values.GetLowerBound(1)]);
                }
                else
                {
                    foreach (var cell in XL.Cells(false))
                        SetCell(cell, value);
                }
            }
        }

        public object Value
        {
            get => Value2;
            set => Value2 = value;
        }

        /// <summary> The formula with its '=' when the cell has one, else the value as text. </summary>
        public object Formula
        {
            get => XL.FirstCell().HasFormula ? "=" + XL.FirstCell().FormulaA1 : XL.FirstCell().Value.ToString();
            set
            {
                var text = Convert.ToString(value);
                foreach (var cell in XL.Cells(false))
                    if (text.StartsWith('=')) cell.FormulaA1 = text[1..]; else SetCell(cell, text);
            }
        }

        public object Text => XL.FirstCell().GetFormattedString();

        public object Name
        {
            get => Worksheet.Parent.Book.DefinedNames.FirstOrDefault(n => n.Ranges.Any(r => r.RangeAddress.ToString() == XL.RangeAddress.ToString()))?.Name;
            set => Worksheet.Parent.Book.DefinedNames.Add(Convert.ToString(value), XL);
        }

        public object NumberFormat
        {
            get => XL.FirstCell().Style.NumberFormat.Format;
            set => XL.Style.NumberFormat.Format = Convert.ToString(value);
        }

        public object HorizontalAlignment
        {
            get => Map.HAlign[XL.FirstCell().Style.Alignment.Horizontal];
            set => XL.Style.Alignment.Horizontal = Map.HAlign.First(p => p.Value == Convert.ToInt32(value)).Key;
        }

        public object VerticalAlignment
        {
            get => Map.VAlign[XL.FirstCell().Style.Alignment.Vertical];
            set => XL.Style.Alignment.Vertical = Map.VAlign.First(p => p.Value == Convert.ToInt32(value)).Key;
        }

        public object WrapText { get => XL.FirstCell().Style.Alignment.WrapText; set => XL.Style.Alignment.WrapText = value is true; }
        public object ShrinkToFit { get => XL.FirstCell().Style.Alignment.ShrinkToFit; set => XL.Style.Alignment.ShrinkToFit = value is true; }
        public object Locked { get => XL.FirstCell().Style.Protection.Locked; set => XL.Style.Protection.Locked = value is true; }
        public object Orientation { get => XL.FirstCell().Style.Alignment.TextRotation; set => XL.Style.Alignment.TextRotation = Convert.ToInt32(value); }
        public object IndentLevel { get => XL.FirstCell().Style.Alignment.Indent; set => XL.Style.Alignment.Indent = Convert.ToInt32(value); }
        public Font Font => new(XL);
        public Interior Interior => new(XL);
        public Borders Borders => new(XL);

        public object Insert(object Shift = null, object CopyOrigin = null)
        {
            if (_mode == 1) Worksheet.Sheet.Row(Row).InsertRowsAbove(XL.RowCount());
            else if (_mode == 2) Worksheet.Sheet.Column(Column).InsertColumnsBefore(XL.ColumnCount());
            else XL.InsertRowsAbove(XL.RowCount());
            return true;
        }

        public object Delete(object Shift = null)
        {
            if (_mode == 1) Worksheet.Sheet.Rows(Row, Row + XL.RowCount() - 1).Delete();
            else if (_mode == 2) Worksheet.Sheet.Columns(Column, Column + XL.ColumnCount() - 1).Delete();
            else XL.Delete(XLShiftDeletedCells.ShiftCellsUp);
            return true;
        }

        public object Clear()
        {
            XL.Clear();
            return true;
        }

        public object Select()
        {
            Worksheet.Activate();
            Worksheet.Application.Selection = this;
            return true;
        }

        /// <summary> Keeps the first row of each group of equal values in the given (one-based) columns. </summary>
        public void RemoveDuplicates(object Columns, XlYesNoGuess Header = XlYesNoGuess.xlNo)
        {
            var keys = (Columns as int[]) ?? new[] { Convert.ToInt32(Columns) };
            var seen = new HashSet<string>();
            var first = Header == XlYesNoGuess.xlYes ? 2 : 1;
            var rows = Enumerable.Range(first, XL.RowCount() - first + 1)
                .Select(i => XL.Row(i)).ToList();
            var keep = rows.Where(r => seen.Add(string.Join("\u0001", keys.Select(k => r.Cell(k).Value.ToString())))).Select(r => r.Cells().Select(c => c.Value).ToArray()).ToList();
            for (int i = 0; i < rows.Count; i++)
                for (int j = 1; j <= XL.ColumnCount(); j++)
                    rows[i].Cell(j).Value = i < keep.Count ? keep[i][j - 1] : Blank.Value;
        }

        /// <summary> First cell (row by row) whose shown value equals What, or null. </summary>
        public Range Find(object What)
        {
            var cell = XL.CellsUsed().FirstOrDefault(c => c.GetFormattedString() == Convert.ToString(What));
            return cell == null ? null : new Range(Worksheet, cell.AsRange());
        }

        public IEnumerator GetEnumerator() => (_mode switch
        {
            1 => XL.Rows().Select(r => new Range(Worksheet, r.AsRange())),
            2 => XL.Columns().Select(c => new Range(Worksheet, c.AsRange())),
            _ => XL.Cells(false).Select(c => new Range(Worksheet, c.AsRange())),
        }).ToList().GetEnumerator();

        internal static object ToValue(XLCellValue value) => value.Type switch
        {
            XLDataType.Blank => null,
            XLDataType.Boolean => value.GetBoolean(),
            XLDataType.Number => value.GetNumber(),
            XLDataType.DateTime => value.GetDateTime().ToOADate(),
            XLDataType.TimeSpan => value.GetTimeSpan().TotalDays,
            XLDataType.Error => value.GetError().ToString(),
            _ => value.GetText(),
        };

        private static void SetCell(IXLCell cell, object value) => cell.Value = value switch
        {
            null or DBNull => Blank.Value,
            string s => s,
            bool b => b,
            DateTime d => d,
            TimeSpan t => t,
            IConvertible c when value is not char => c.ToDouble(null),
            _ => value.ToString(),
        };
    }

    public class Font
    {
        private readonly IXLRange _range;
        internal Font(IXLRange range) => _range = range;
        private IXLFont Get => _range.FirstCell().Style.Font;

        public object Name { get => Get.FontName; set => _range.Style.Font.FontName = Convert.ToString(value); }
        public object Size { get => Get.FontSize; set => _range.Style.Font.FontSize = Convert.ToDouble(value); }
        public object Bold { get => Get.Bold; set => _range.Style.Font.Bold = value is true; }
        public object Italic { get => Get.Italic; set => _range.Style.Font.Italic = value is true; }
        public object Strikethrough { get => Get.Strikethrough; set => _range.Style.Font.Strikethrough = value is true; }

        /// <summary> XlUnderlineStyle number. </summary>
        public object Underline
        {
            get => Map.Underline[Get.Underline];
            set => _range.Style.Font.Underline = Map.Underline.First(p => p.Value == Convert.ToInt32(value)).Key;
        }

        /// <summary> Colour as Excel's BGR number. </summary>
        public object Color { get => Map.ToOle(Get.FontColor); set => _range.Style.Font.FontColor = Map.FromOle(value); }
    }

    public class Interior
    {
        private readonly IXLRange _range;
        internal Interior(IXLRange range) => _range = range;

        /// <summary> Fill colour as Excel's BGR number (16777215, white, when there is no fill). </summary>
        public object Color
        {
            get => _range.FirstCell().Style.Fill.PatternType == XLFillPatternValues.None ? 16777215d : Map.ToOle(_range.FirstCell().Style.Fill.BackgroundColor);
            set => _range.Style.Fill.SetBackgroundColor(Map.FromOle(value));
        }
    }

    public class Borders
    {
        private readonly IXLRange _range;
        internal Borders(IXLRange range) => _range = range;

        public Border this[XlBordersIndex Index] => new(_range, Index);
    }

    public class Border
    {
        private readonly IXLRange _range;
        private readonly XlBordersIndex _index;

        internal Border(IXLRange range, XlBordersIndex index)
        {
            _range = range;
            _index = index;
        }

        private XLBorderStyleValues Style
        {
            get
            {
                var b = _range.FirstCell().Style.Border;
                return _index switch { XlBordersIndex.xlEdgeLeft => b.LeftBorder, XlBordersIndex.xlEdgeTop => b.TopBorder, XlBordersIndex.xlEdgeBottom => b.BottomBorder, _ => b.RightBorder };
            }
            set
            {
                var b = _range.Style.Border;
                switch (_index)
                {
                    case XlBordersIndex.xlEdgeLeft: b.LeftBorder = value; break;
                    case XlBordersIndex.xlEdgeTop: b.TopBorder = value; break;
                    case XlBordersIndex.xlEdgeBottom: b.BottomBorder = value; break;
                    default: b.RightBorder = value; break;
                }
            }
        }

        /// <summary> XlLineStyle number. </summary>
        public object LineStyle
        {
            get => (int)Map.Line(Style).Style;
            set => Style = Map.Border((XlLineStyle)Convert.ToInt32(value), (XlBorderWeight)Weight);
        }

        /// <summary> XlBorderWeight number. </summary>
        public object Weight
        {
            get => (int)Map.Line(Style).Weight;
            set => Style = Map.Border(Map.Line(Style).Style is XlLineStyle.xlLineStyleNone ? XlLineStyle.xlContinuous : Map.Line(Style).Style, (XlBorderWeight)Convert.ToInt32(value));
        }

        public object Color
        {
            get
            {
                var b = _range.FirstCell().Style.Border;
                return Map.ToOle(_index switch { XlBordersIndex.xlEdgeLeft => b.LeftBorderColor, XlBordersIndex.xlEdgeTop => b.TopBorderColor, XlBordersIndex.xlEdgeBottom => b.BottomBorderColor, _ => b.RightBorderColor });
            }
            set
            {
                var b = _range.Style.Border;
                var c = Map.FromOle(value);
                switch (_index)
                {
                    case XlBordersIndex.xlEdgeLeft: b.LeftBorderColor = c; break;
                    case XlBordersIndex.xlEdgeTop: b.TopBorderColor = c; break;
                    case XlBordersIndex.xlEdgeBottom: b.BottomBorderColor = c; break;
                    default: b.RightBorderColor = c; break;
                }
            }
        }
    }

    public class Names : IEnumerable
    {
        private readonly Workbook _workbook;
        internal Names(Workbook workbook) => _workbook = workbook;

        public int Count => _workbook.Book.DefinedNames.Count();

        /// <summary> A missing name fails as Excel's Names.Item does. </summary>
        public Name Item(object Index) => _workbook.Book.DefinedNames.TryGetValue(Convert.ToString(Index), out var name)
            ? new Name(_workbook, name) : throw new COMException("Exception from HRESULT: 0x800A03EC", unchecked((int)0x800A03EC));

        public Name Add(object Name, object RefersTo)
        {
            var refers = RefersTo is Range range ? range.XL.RangeAddress.ToStringFixed(XLReferenceStyle.A1, true) : Convert.ToString(RefersTo).TrimStart('=');
            return new Name(_workbook, _workbook.Book.DefinedNames.Add(Convert.ToString(Name), refers));
        }

        public IEnumerator GetEnumerator() => _workbook.Book.DefinedNames.Select(n => new Name(_workbook, n)).ToList().GetEnumerator();
    }

    public class Name
    {
        private readonly Workbook _workbook;
        private IXLDefinedName _name;

        internal Name(Workbook workbook, IXLDefinedName name)
        {
            _workbook = workbook;
            _name = name;
        }

        /// <summary> Renaming keeps what the name refers to. </summary>
        public string NameLocal
        {
            get => _name.Name;
            set
            {
                var refers = _name.RefersTo;
                _name.Delete();
                _name = _workbook.Book.DefinedNames.Add(value, refers);
            }
        }

        public string RefersTo => "=" + _name.RefersTo;
        public void Delete() => _name.Delete();
    }
}
