using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using Activities.Office.Excel.Enums;
using ExcelCellProperties;
using ExcelCellProperties.Borders;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using static ExcelCellProperties.XLEnums;
using Resources = Activities.Office.Excel.Properties.Resources;

namespace Activities.Office.Excel.Helpers
{
    /// <summary>
    /// The NPOI work behind the activities. Addresses are A1 text; row and column numbers given by
    /// the user are one-based, row indexes passed by the activities themselves are zero-based.
    /// </summary>
    internal static class ExcelHelper
    {
        #region Workbook and sheets

        /// <summary> An empty name means the first sheet; a missing sheet is added only with addSheetIfNotExist. </summary>
        internal static ISheet GetSheetByName(IWorkbook workbook, string sheetName, bool addSheetIfNotExist = false)
        {
            if (string.IsNullOrEmpty(sheetName))
                return workbook.NumberOfSheets > 0 ? workbook.GetSheetAt(0) : workbook.CreateSheet();
            var sheet = workbook.GetSheet(sheetName);
            if (sheet != null)
                return sheet;
            if (addSheetIfNotExist)
                return workbook.CreateSheet(sheetName);
            throw new ArgumentException(string.Format(Resources.Exception_SheetNotFound, sheetName), nameof(sheetName));
        }

        internal static void WriteWorkbookToFile(IWorkbook workbook, string path)
        {
            var file = new FileInfo(path);
            file.Directory?.Create();
            using var stream = new FileStream(file.FullName, FileMode.Create, FileAccess.Write);
            workbook.Write(stream, true);
        }

        internal static List<string> GetSheets(IWorkbook workbook) =>
            Enumerable.Range(0, workbook.NumberOfSheets).Select(workbook.GetSheetName).ToList();

        internal static void AddSheet(IWorkbook workbook, string sheetName)
        {
            if (workbook.GetSheet(sheetName) != null)
                throw new ArgumentException(string.Format(Resources.Exception_SheetAlreadyExists, sheetName), nameof(sheetName));
            workbook.CreateSheet(sheetName);
        }

        internal static void RemoveSheet(IWorkbook workbook, string sheetName) =>
            workbook.RemoveSheetAt(workbook.GetSheetIndex(GetSheetByName(workbook, sheetName)));

        internal static void CopySheet(IWorkbook workbook, string existingSheetName, string newSheetName)
        {
            if (workbook.GetSheet(newSheetName) != null)
                throw new ArgumentException(string.Format(Resources.Exception_SheetAlreadyExists, newSheetName), nameof(newSheetName));
            workbook.CloneSheet(workbook.GetSheetIndex(GetSheetByName(workbook, existingSheetName)));
            workbook.SetSheetName(workbook.NumberOfSheets - 1, newSheetName);
        }

        internal static void SetSheetOrder(IWorkbook workbook, string sheetName, int index) => workbook.SetSheetOrder(sheetName, index);

        internal static void ProtectSheet(IWorkbook workbook, string sheetName, string password) =>
            GetSheetByName(workbook, sheetName).ProtectSheet(password);

        /// <summary> Index of the last row that exists, -1 for an empty sheet. </summary>
        internal static int LastRowIndex(ISheet sheet) => sheet.PhysicalNumberOfRows == 0 ? -1 : sheet.LastRowNum;

        internal static void HssfOptimizeCellStyle(HSSFWorkbook workbook) => HSSFOptimiser.OptimiseCellStyles(workbook);

        #endregion

        #region Rows and ranges

        internal static void AddEmptyRow(ISheet sheet, int rowIndex, int count)
        {
            if (rowIndex <= sheet.LastRowNum && sheet.PhysicalNumberOfRows > 0)
                sheet.ShiftRows(rowIndex, sheet.LastRowNum, count);
        }

        internal static void DeleteRow(ISheet sheet, int rowIndex, int count)
        {
            for (int i = rowIndex; i < rowIndex + count; i++)
                if (sheet.GetRow(i) is IRow row)
                    sheet.RemoveRow(row);
            if (rowIndex + count <= sheet.LastRowNum)
                sheet.ShiftRows(rowIndex + count, sheet.LastRowNum, -count);
        }

        internal static void ClearRange(ISheet sheet, string range)
        {
            foreach (var cell in sheet.ReadCellsByRange(ToAddress(sheet, range)))
                cell.Clear();
        }

        /// <summary> Removes the range's cells and moves the cells below (or to the right) into their place. </summary>
        internal static void DeleteRange(ISheet sheet, string range, DeleteRangeType shift)
        {
            var address = ToAddress(sheet, range);
            int lastRow = Math.Max(LastRowIndex(sheet), address.LastRow);
            if (shift == DeleteRangeType.ShiftCellsUp)
            {
                int height = address.LastRow - address.FirstRow + 1;
                for (int c = address.FirstColumn; c <= address.LastColumn; c++)
                    for (int r = address.FirstRow; r <= lastRow; r++)
                        MoveCell(sheet, r + height, c, r, c);
            }
            else
            {
                int width = address.LastColumn - address.FirstColumn + 1;
                int lastColumn = Math.Max(sheet.GetMaxColumnNumber() - 1, address.LastColumn);
                for (int r = address.FirstRow; r <= address.LastRow; r++)
                    for (int c = address.FirstColumn; c <= lastColumn; c++)
                        MoveCell(sheet, r, c + width, r, c);
            }
        }

        private static void MoveCell(ISheet sheet, int fromRow, int fromColumn, int toRow, int toColumn)
        {
            var source = sheet.GetRow(fromRow)?.GetCell(fromColumn);
            var target = sheet.GetRow(toRow)?.GetCell(toColumn);
            if (source == null && target == null)
                return;
            target ??= sheet.GetCell(toRow, toColumn, true);
            target.Clear();
            target.SetBlank();
            if (source == null)
                return;
            target.CellStyle = source.CellStyle;
            switch (source.CellType)
            {
                case CellType.Formula: target.SetCellFormula(source.CellFormula); break;
                case CellType.Numeric: target.SetCellValue(source.NumericCellValue); break;
                case CellType.Boolean: target.SetCellValue(source.BooleanCellValue); break;
                case CellType.String: target.SetCellValue(source.StringCellValue); break;
            }
            source.Row.RemoveCell(source);
        }

        internal static void AppendRange(ISheet sheet, bool addHeaders, DataTable dataTable) =>
            WriteTable(sheet, LastRowIndex(sheet) + 1, 0, addHeaders, dataTable, true);

        internal static void WriteRange(ISheet sheet, string startCell, bool addHeaders, DataTable dataTable, bool considerDataType)
        {
            var start = new CellReference(startCell);
            WriteTable(sheet, start.Row, start.Col, addHeaders, dataTable, considerDataType);
        }

        private static void WriteTable(ISheet sheet, int row, int column, bool addHeaders, DataTable dataTable, bool considerDataType)
        {
            if (addHeaders)
            {
                for (int j = 0; j < dataTable.Columns.Count; j++)
                    sheet.GetCell(row, column + j, true).SetCellValue(dataTable.Columns[j].ColumnName);
                row++;
            }
            foreach (DataRow dataRow in dataTable.Rows)
            {
                for (int j = 0; j < dataTable.Columns.Count; j++)
                {
                    var value = dataRow[j];
                    SetValue(sheet.GetCell(row, column + j, true), considerDataType || value is DBNull ? value : value.ToString());
                }
                row++;
            }
        }

        internal static void WriteRangeWithValue(ISheet sheet, string range, object value)
        {
            foreach (var cell in sheet.GetCellsByRange_WithCreate(ToAddress(sheet, range)))
                SetValue(cell, value);
        }

        /// <summary>
        /// Reads the range into a table; with headers the first row names the columns. Typed values
        /// keep numbers, dates and booleans, otherwise every cell is its shown text.
        /// </summary>
        internal static DataTable GetRangeAsDataTable(ISheet sheet, string range, bool withHeaders, bool ignoreEmptyRowsColumnsAtStart, bool getTypedValues)
        {
            var address = ToAddress(sheet, range);
            int firstRow = address.FirstRow, firstColumn = address.FirstColumn;
            int lastRow = Math.Min(address.LastRow, Math.Max(LastRowIndex(sheet), firstRow));
            int lastColumn = Math.Min(address.LastColumn, Math.Max(sheet.GetMaxColumnNumber() - 1, firstColumn));
            if (ignoreEmptyRowsColumnsAtStart)
            {
                while (firstRow < lastRow && Enumerable.Range(firstColumn, lastColumn - firstColumn + 1).All(c => IsEmpty(sheet, firstRow, c)))
                    firstRow++;
                while (firstColumn < lastColumn && Enumerable.Range(firstRow, lastRow - firstRow + 1).All(r => IsEmpty(sheet, r, firstColumn)))
                    firstColumn++;
            }

            var table = new DataTable();
            for (int c = firstColumn; c <= lastColumn; c++)
            {
                var name = withHeaders ? GetText(sheet.GetRow(firstRow)?.GetCell(c)) : null;
                if (string.IsNullOrEmpty(name) || table.Columns.Contains(name))
                    name = "Column" + (c - firstColumn + 1);
                table.Columns.Add(name, getTypedValues ? typeof(object) : typeof(string));
            }
            for (int r = withHeaders ? firstRow + 1 : firstRow; r <= lastRow; r++)
            {
                var row = sheet.GetRow(r);
                table.Rows.Add(Enumerable.Range(firstColumn, lastColumn - firstColumn + 1)
                    .Select(c => row?.GetCell(c) is ICell cell ? (getTypedValues ? GetTyped(cell) : GetText(cell)) : DBNull.Value).ToArray());
            }
            return table;
        }

        private static bool IsEmpty(ISheet sheet, int row, int column) => string.IsNullOrEmpty(GetText(sheet.GetRow(row)?.GetCell(column)));

        /// <summary> A1 range text; whole columns ("A:C") end at the last row, whole rows at the last column. </summary>
        private static CellRangeAddress ToAddress(ISheet sheet, string range)
        {
            var address = CellRangeAddress.ValueOf(range);
            if (address.IsFullColumnRange)
            {
                address.FirstRow = 0;
                address.LastRow = Math.Max(LastRowIndex(sheet), 0);
            }
            if (address.IsFullRowRange)
            {
                address.FirstColumn = 0;
                address.LastColumn = Math.Max(sheet.GetMaxColumnNumber() - 1, 0);
            }
            return address;
        }

        #endregion

        #region Cells

        internal static string GetCellValueAsString(ISheet sheet, string cellName) => GetText(sheet.GetCell(cellName));

        internal static string GetCellValueAsString(ISheet sheet, int rowNumber, int columnNumber) => GetText(sheet.GetCell(rowNumber - 1, columnNumber - 1));

        internal static string GetCellFormulaByName(ISheet sheet, string cellName) => GetFormula(sheet.GetCell(cellName));

        internal static string GetCellFormulaByIndexes(ISheet sheet, int rowNumber, int columnNumber) => GetFormula(sheet.GetCell(rowNumber - 1, columnNumber - 1));

        internal static void SetCellValue(ISheet sheet, string cellName, object value) => SetValue(sheet.GetCell(cellName, true), value);

        internal static void SetCellValue(ISheet sheet, int rowNumber, int columnNumber, object value) => SetValue(sheet.GetCell(rowNumber - 1, columnNumber - 1, true), value);

        internal static void SetCellFormula(ISheet sheet, string cellName, string formula) => sheet.GetCell(cellName, true).SetCellFormula(formula.TrimStart('='));

        internal static void SetCellFormula(ISheet sheet, int rowNumber, int columnNumber, string formula) =>
            sheet.GetCell(rowNumber - 1, columnNumber - 1, true).SetCellFormula(formula.TrimStart('='));

        internal static void GetCellComment(ISheet sheet, string cellName, out string author, out string text) =>
            ReadComment(sheet.GetCell(cellName), out author, out text);

        internal static void GetCellComment(ISheet sheet, int rowNumber, int columnNumber, out string author, out string text) =>
            ReadComment(sheet.GetCell(rowNumber - 1, columnNumber - 1), out author, out text);

        internal static void SetCellComment(ISheet sheet, string cellName, string author, string text) => WriteComment(sheet.GetCell(cellName, true), author, text);

        internal static void SetCellComment(ISheet sheet, int rowNumber, int columnNumber, string author, string text) =>
            WriteComment(sheet.GetCell(rowNumber - 1, columnNumber - 1, true), author, text);

        private static void ReadComment(ICell cell, out string author, out string text)
        {
            author = cell?.CellComment?.Author;
            text = cell?.CellComment?.String?.String;
        }

        private static void WriteComment(ICell cell, string author, string text)
        {
            cell.RemoveCellComment();
            var factory = cell.Sheet.Workbook.GetCreationHelper();
            var anchor = factory.CreateClientAnchor();
            anchor.Col1 = cell.ColumnIndex;
            anchor.Col2 = cell.ColumnIndex + 3;
            anchor.Row1 = cell.RowIndex;
            anchor.Row2 = cell.RowIndex + 3;
            var comment = cell.Sheet.CreateDrawingPatriarch().CreateCellComment(anchor);
            comment.String = factory.CreateRichTextString(text);
            comment.Author = author;
            cell.CellComment = comment;
        }

        /// <summary> The text the sheet shows, formulas evaluated; a missing cell is empty. </summary>
        private static string GetText(ICell cell)
        {
            if (cell == null)
                return string.Empty;
            var evaluator = cell.Sheet.Workbook.GetCreationHelper().CreateFormulaEvaluator();
            return new DataFormatter().FormatCellValue(cell, evaluator);
        }

        private static string GetFormula(ICell cell) => cell?.CellType == CellType.Formula ? cell.CellFormula : GetText(cell);

        private static object GetTyped(ICell cell)
        {
            var type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            return type switch
            {
                CellType.Numeric when DateUtil.IsCellDateFormatted(cell) => cell.DateCellValue,
                CellType.Numeric => cell.NumericCellValue,
                CellType.Boolean => cell.BooleanCellValue,
                CellType.Blank => DBNull.Value,
                CellType.String => cell.StringCellValue,
                _ => GetText(cell),
            };
        }

        private static void SetValue(ICell cell, object value)
        {
            switch (value)
            {
                case null or DBNull: cell.SetBlank(); break;
                case string text: cell.SetCellValue(text); break;
                case bool flag: cell.SetCellValue(flag); break;
                case DateTime date: cell.SetCellValue(date); break;
                case IConvertible number when value is not char: cell.SetCellValue(number.ToDouble(null)); break;
                default: cell.SetCellValue(value.ToString()); break;
            }
        }

        #endregion

        #region Styles

        internal static void SetBackgroundColorToRange(ISheet sheet, string range, Color color)
        {
            foreach (var cell in sheet.GetCellsByRange_WithCreate(ToAddress(sheet, range)))
                SetBackground(cell, color);
        }

        internal static void SetBackgroundColorToCell(ISheet sheet, Color color, int rowNumber, int columnNumber) =>
            SetBackground(sheet.GetCell(rowNumber - 1, columnNumber - 1, true), color);

        private static void SetBackground(ICell cell, Color color)
        {
            var style = cell.GetCellStyleCopy();
            SetFillColor(cell.Sheet.Workbook, style, color);
            cell.CellStyle = style;
        }

        private static void SetFillColor(IWorkbook workbook, ICellStyle style, Color color)
        {
            style.FillPattern = FillPattern.SolidForeground;
            if (style is XSSFCellStyle xssf)
                xssf.SetFillForegroundColor(new XSSFColor(new[] { color.R, color.G, color.B }));
            else
                style.FillForegroundColor = ((HSSFWorkbook)workbook).GetCustomPalette().FindSimilarColor(color.R, color.G, color.B).Indexed;
        }

        internal static void SetBorderToRange(ISheet sheet, string range, CellBorderType borderType)
        {
            foreach (var cell in sheet.GetCellsByRange_WithCreate(ToAddress(sheet, range)))
            {
                var style = cell.GetCellStyleCopy();
                style.BorderLeft = style.BorderTop = style.BorderRight = style.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
                cell.CellStyle = style;
            }
        }

        internal static CellProperties GetCellStyle(IWorkbook workbook, string sheetName, string cellName) =>
            ReadStyle(GetSheetByName(workbook, sheetName).GetCell(cellName, true));

        internal static Dictionary<string, CellProperties> GetRangeStyle(IWorkbook workbook, string sheetName, string range)
        {
            var sheet = GetSheetByName(workbook, sheetName);
            return sheet.GetCellsByRange_WithCreate(ToAddress(sheet, range)).ToDictionary(c => c.Address.FormatAsString(), ReadStyle);
        }

        /// <summary> Applies every part of the properties that is not NoChanges/null to each cell of the range. </summary>
        internal static void SetRangeStyle(IWorkbook workbook, string sheetName, string range, CellProperties properties)
        {
            var sheet = GetSheetByName(workbook, sheetName, true);
            foreach (var cell in sheet.GetCellsByRange_WithCreate(ToAddress(sheet, range)))
            {
                var style = cell.GetCellStyleCopy();
                WriteStyle(workbook, style, properties);
                cell.CellStyle = style;
            }
        }

        private static readonly (NPOI.SS.UserModel.BorderStyle Npoi, XLEnums.BorderStyle Style, BorderWeight Weight)[] Borders =
        {
            (NPOI.SS.UserModel.BorderStyle.None, XLEnums.BorderStyle.LineStyleNone, BorderWeight.None),
            (NPOI.SS.UserModel.BorderStyle.Hair, XLEnums.BorderStyle.Continuous, BorderWeight.Hairline),
            (NPOI.SS.UserModel.BorderStyle.Thin, XLEnums.BorderStyle.Continuous, BorderWeight.Thin),
            (NPOI.SS.UserModel.BorderStyle.Medium, XLEnums.BorderStyle.Continuous, BorderWeight.Medium),
            (NPOI.SS.UserModel.BorderStyle.Thick, XLEnums.BorderStyle.Continuous, BorderWeight.Thick),
            (NPOI.SS.UserModel.BorderStyle.Dashed, XLEnums.BorderStyle.Dash, BorderWeight.Thin),
            (NPOI.SS.UserModel.BorderStyle.MediumDashed, XLEnums.BorderStyle.Dash, BorderWeight.Medium),
            (NPOI.SS.UserModel.BorderStyle.Dotted, XLEnums.BorderStyle.Dot, BorderWeight.Thin),
            (NPOI.SS.UserModel.BorderStyle.Double, XLEnums.BorderStyle.Double, BorderWeight.Thick),
            (NPOI.SS.UserModel.BorderStyle.DashDot, XLEnums.BorderStyle.DashDot, BorderWeight.Thin),
            (NPOI.SS.UserModel.BorderStyle.MediumDashDot, XLEnums.BorderStyle.DashDot, BorderWeight.Medium),
            (NPOI.SS.UserModel.BorderStyle.DashDotDot, XLEnums.BorderStyle.DashDotDot, BorderWeight.Thin),
            (NPOI.SS.UserModel.BorderStyle.MediumDashDotDot, XLEnums.BorderStyle.DashDotDot, BorderWeight.Medium),
            (NPOI.SS.UserModel.BorderStyle.SlantedDashDot, XLEnums.BorderStyle.SlantDashDot, BorderWeight.Medium),
        };

        private static readonly (NPOI.SS.UserModel.HorizontalAlignment Npoi, XLEnums.HorizontalAlignment Value)[] HAlign =
        {
            (NPOI.SS.UserModel.HorizontalAlignment.General, XLEnums.HorizontalAlignment.General), (NPOI.SS.UserModel.HorizontalAlignment.Left, XLEnums.HorizontalAlignment.Left),
            (NPOI.SS.UserModel.HorizontalAlignment.Center, XLEnums.HorizontalAlignment.Center), (NPOI.SS.UserModel.HorizontalAlignment.Right, XLEnums.HorizontalAlignment.Right),
            (NPOI.SS.UserModel.HorizontalAlignment.Justify, XLEnums.HorizontalAlignment.Justify), (NPOI.SS.UserModel.HorizontalAlignment.Fill, XLEnums.HorizontalAlignment.Fill),
            (NPOI.SS.UserModel.HorizontalAlignment.CenterSelection, XLEnums.HorizontalAlignment.CenterSelection), (NPOI.SS.UserModel.HorizontalAlignment.Distributed, XLEnums.HorizontalAlignment.Distributed),
        };

        private static readonly (NPOI.SS.UserModel.VerticalAlignment Npoi, XLEnums.VerticalAlignment Value)[] VAlign =
        {
            (NPOI.SS.UserModel.VerticalAlignment.None, XLEnums.VerticalAlignment.None), (NPOI.SS.UserModel.VerticalAlignment.Top, XLEnums.VerticalAlignment.Top),
            (NPOI.SS.UserModel.VerticalAlignment.Center, XLEnums.VerticalAlignment.Center), (NPOI.SS.UserModel.VerticalAlignment.Bottom, XLEnums.VerticalAlignment.Bottom),
            (NPOI.SS.UserModel.VerticalAlignment.Justify, XLEnums.VerticalAlignment.Justify), (NPOI.SS.UserModel.VerticalAlignment.Distributed, XLEnums.VerticalAlignment.Distributed),
        };

        private static readonly (NPOI.SS.UserModel.FontUnderlineType Npoi, XLEnums.FontUnderlineType Value)[] Underlines =
        {
            (NPOI.SS.UserModel.FontUnderlineType.None, XLEnums.FontUnderlineType.None), (NPOI.SS.UserModel.FontUnderlineType.Single, XLEnums.FontUnderlineType.Single),
            (NPOI.SS.UserModel.FontUnderlineType.Double, XLEnums.FontUnderlineType.Double), (NPOI.SS.UserModel.FontUnderlineType.SingleAccounting, XLEnums.FontUnderlineType.SingleAccounting),
            (NPOI.SS.UserModel.FontUnderlineType.DoubleAccounting, XLEnums.FontUnderlineType.DoubleAccounting),
        };

        private static CellProperties ReadStyle(ICell cell)
        {
            var style = cell.CellStyle;
            var workbook = cell.Sheet.Workbook;
            var font = style.GetFont(workbook);
            Border ReadBorder(NPOI.SS.UserModel.BorderStyle border, short color)
            {
                var line = Borders.First(b => b.Npoi == border);
                return new Border(line.Weight, ToColor(workbook, color), line.Style);
            }
            return new CellProperties(
                CellProperties.ConvertFromBool(style.ShrinkToFit), CellProperties.ConvertFromBool(style.IsLocked),
                HAlign.First(a => a.Npoi == style.Alignment).Value, CellProperties.ConvertFromBool(style.WrapText),
                VAlign.First(a => a.Npoi == style.VerticalAlignment).Value, style.Rotation, style.Indention,
                style.GetDataFormatString(), XLEnums.NumberFormat.NoChanges,
                new FontExcel(font.FontHeightInPoints, font.FontName, CellProperties.ConvertFromBool(font.IsBold), CellProperties.ConvertFromBool(font.IsItalic),
                    CellProperties.ConvertFromBool(font.IsStrikeout), Underlines.FirstOrDefault(u => u.Npoi == font.Underline, Underlines[0]).Value,
                    font is XSSFFont xf && xf.GetXSSFColor() is XSSFColor fc ? FromRgb(fc.RGB) : ToColor(workbook, font.Color)),
                style.FillPattern == FillPattern.NoFill ? null
                    : style is XSSFCellStyle xs ? FromRgb(xs.FillForegroundXSSFColor?.RGB) : ToColor(workbook, style.FillForegroundColor),
                new CellBorders(ReadBorder(style.BorderLeft, style.LeftBorderColor), ReadBorder(style.BorderRight, style.RightBorderColor),
                    ReadBorder(style.BorderTop, style.TopBorderColor), ReadBorder(style.BorderBottom, style.BottomBorderColor)));
        }

        private static void WriteStyle(IWorkbook workbook, ICellStyle style, CellProperties p)
        {
            if (p.ShrinkToFit != BoolWithUnchange.NoChanges) style.ShrinkToFit = CellProperties.ConvertToBool(p.ShrinkToFit);
            if (p.IsLocked != BoolWithUnchange.NoChanges) style.IsLocked = CellProperties.ConvertToBool(p.IsLocked);
            if (p.WrapText != BoolWithUnchange.NoChanges) style.WrapText = CellProperties.ConvertToBool(p.WrapText);
            if (p.HorizontalAlignment != XLEnums.HorizontalAlignment.NoChanges) style.Alignment = HAlign.First(a => a.Value == p.HorizontalAlignment).Npoi;
            if (p.VerticalAlignment != XLEnums.VerticalAlignment.NoChanges) style.VerticalAlignment = VAlign.First(a => a.Value == p.VerticalAlignment).Npoi;
            if (p.Rotation.HasValue) style.Rotation = p.Rotation.Value;
            if (p.Indention.HasValue) style.Indention = p.Indention.Value;
            var format = !string.IsNullOrEmpty(p.NumberFormat) ? p.NumberFormat : p.NumberFormatEnum switch
            {
                XLEnums.NumberFormat.General => "General",
                XLEnums.NumberFormat.Number => "0.00",
                XLEnums.NumberFormat.Date => "dd.mm.yyyy",
                XLEnums.NumberFormat.Time => "h:mm:ss",
                XLEnums.NumberFormat.Percentage => "0.00%",
                XLEnums.NumberFormat.Fraction => "# ?/?",
                XLEnums.NumberFormat.Text => "@",
                _ => null,
            };
            if (format != null) style.DataFormat = workbook.CreateDataFormat().GetFormat(format);
            if (p.ForegroundColor is Color fill) SetFillColor(workbook, style, fill);
            if (p.FontExcel is FontExcel f)
            {
                var font = workbook.CreateFont();
                font.CloneStyleFrom(style.GetFont(workbook));
                if (f.FontHeight.HasValue) font.FontHeightInPoints = f.FontHeight.Value;
                if (!string.IsNullOrEmpty(f.FontName)) font.FontName = f.FontName;
                if (f.IsBold != BoolWithUnchange.NoChanges) font.IsBold = CellProperties.ConvertToBool(f.IsBold);
                if (f.IsItalic != BoolWithUnchange.NoChanges) font.IsItalic = CellProperties.ConvertToBool(f.IsItalic);
                if (f.IsStrikeout != BoolWithUnchange.NoChanges) font.IsStrikeout = CellProperties.ConvertToBool(f.IsStrikeout);
                if (f.Underline != XLEnums.FontUnderlineType.NoChanges) font.Underline = Underlines.First(u => u.Value == f.Underline).Npoi;
                if (f.TextColor is Color text)
                {
                    if (font is XSSFFont xf) xf.SetColor(new XSSFColor(new[] { text.R, text.G, text.B }));
                    else font.Color = ((HSSFWorkbook)workbook).GetCustomPalette().FindSimilarColor(text.R, text.G, text.B).Indexed;
                }
                style.SetFont(font);
            }
            var b = p.CellBorders;
            if (b?.LeftBorder is Border left && ToBorder(left) is var l && l.HasValue) style.BorderLeft = l.Value;
            if (b?.RightBorder is Border right && ToBorder(right) is var r && r.HasValue) style.BorderRight = r.Value;
            if (b?.TopBorder is Border top && ToBorder(top) is var t && t.HasValue) style.BorderTop = t.Value;
            if (b?.BottomBorder is Border bottom && ToBorder(bottom) is var o && o.HasValue) style.BorderBottom = o.Value;
        }

        private static NPOI.SS.UserModel.BorderStyle? ToBorder(Border border)
        {
            if (border.BorderStyle == XLEnums.BorderStyle.NoChanges || border.BorderWeight == BorderWeight.NoChanges)
                return null;
            return Borders.Where(x => x.Style == border.BorderStyle).OrderBy(x => x.Weight == border.BorderWeight ? 0 : 1)
                .Select(x => (NPOI.SS.UserModel.BorderStyle?)x.Npoi).FirstOrDefault(NPOI.SS.UserModel.BorderStyle.Thin);
        }

        private static Color? FromRgb(byte[] rgb) => rgb is { Length: >= 3 } ? Color.FromArgb(rgb[0], rgb[1], rgb[2]) : null;

        private static Color? ToColor(IWorkbook workbook, short index) =>
            workbook is HSSFWorkbook hssf && hssf.GetCustomPalette().GetColor(index) is NPOI.HSSF.Util.HSSFColor c ? FromRgb(c.RGB) : null;

        #endregion
    }
}
