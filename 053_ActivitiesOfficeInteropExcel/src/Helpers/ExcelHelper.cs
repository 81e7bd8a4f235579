using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Activities.CommonExcel;
using Activities.Office.InteropExcel.Enums;
using ExcelCellProperties;
using ExcelCellProperties.Borders;
using Microsoft.Office.Interop.Excel;
using Microsoft.Vbe.Interop;
using static ExcelCellProperties.XLEnums;
using DataTable = System.Data.DataTable;
using Resources = Activities.Office.InteropExcel.Properties.Resources;
using Border = ExcelCellProperties.Borders.Border;

namespace Activities.Office.InteropExcel.Helpers
{
    /// <summary>
    /// The Excel (COM) work behind the activities. Sheets are found by name, an empty name means
    /// the active sheet; rows and columns are one-based as in Excel.
    /// </summary>
    internal static class ExcelHelper
    {
        #region Workbook and sheets

        /// <summary> Starts Excel and opens the file; a missing file is created as a new workbook. </summary>
        internal static Application OpenExcel(bool visible, FileInfo fileInfo, bool readOnly, string password)
        {
            var excel = new Application { Visible = visible, DisplayAlerts = false };
            if (fileInfo.Exists)
            {
                excel.Workbooks.Open(fileInfo.FullName, ReadOnly: readOnly, Password: password);
            }
            else
            {
                excel.Workbooks.Add();
                excel.Workbooks[1].SaveAs(fileInfo.FullName);
            }
            return excel;
        }

        private static Workbook Book(SerializableApplication excel) => excel.Application.ActiveWorkbook;

        private static Worksheet GetSheet(Workbook workbook, string sheetName)
        {
            if (string.IsNullOrEmpty(sheetName))
                return workbook.ActiveSheet;
            foreach (Worksheet sheet in workbook.Worksheets)
                if (sheet.Name == sheetName)
                    return sheet;
            throw new ArgumentException(string.Format(Resources.Exception_SheetNotFound, sheetName));
        }

        private static Worksheet GetSheet(SerializableApplication excel, string sheetName) => GetSheet(Book(excel), sheetName);

        internal static List<string> GetSheetsInWorbook(SerializableApplication excel) =>
            Book(excel).Worksheets.Cast<Worksheet>().Select(s => s.Name).ToList();

        internal static void AddSheet(Application excel, string sheetName)
        {
            var workbook = excel.ActiveWorkbook;
            if (workbook.Worksheets.Cast<Worksheet>().Any(s => s.Name == sheetName))
                throw new ArgumentException(string.Format(Resources.Exception_SheetAlreadyExists, sheetName));
            var sheet = workbook.Worksheets.Add(After: workbook.Worksheets[workbook.Worksheets.Count]);
            if (!string.IsNullOrEmpty(sheetName))
                sheet.Name = sheetName;
        }

        internal static void RemoveSheet(Application excel, string sheetName)
        {
            excel.DisplayAlerts = false;
            GetSheet(excel.ActiveWorkbook, sheetName).Delete();
        }

        internal static void RenameSheet(Application excel, string sheetName, string newSheetName)
        {
            if (string.IsNullOrEmpty(newSheetName))
                throw new ArgumentException(Resources.Exception_NewSheetNameEmpty);
            var workbook = excel.ActiveWorkbook;
            if (workbook.Worksheets.Cast<Worksheet>().Any(s => s.Name == newSheetName))
                throw new ArgumentException(string.Format(Resources.Exception_SheetAlreadyExists, newSheetName));
            GetSheet(workbook, sheetName).Name = newSheetName;
        }

        /// <summary> Excel puts the copy after the source and makes it the active sheet. </summary>
        internal static void CopySheet(Application excel, string sheetName, string newSheetName)
        {
            var workbook = excel.ActiveWorkbook;
            var sheet = GetSheet(workbook, sheetName);
            sheet.Copy(After: sheet);
            workbook.ActiveSheet.Name = newSheetName;
        }

        /// <summary> Copies the sheet to the end of the workbook at path, which is saved and closed. </summary>
        internal static void CopySheetToOtherBook(Application excel, string path, string sheetName, string newSheetName)
        {
            var sheet = GetSheet(excel.ActiveWorkbook, sheetName);
            var other = excel.Workbooks.Open(Path.GetFullPath(path));
            try
            {
                sheet.Copy(After: other.Worksheets[other.Worksheets.Count]);
                other.ActiveSheet.Name = newSheetName;
            }
            finally
            {
                other.Close(SaveChanges: true);
            }
        }

        /// <summary> index is zero-based: 0 puts the sheet first. </summary>
        internal static void SetSheetOrder(SerializableApplication excel, string sheetName, int index)
        {
            var workbook = Book(excel);
            var sheet = GetSheet(workbook, sheetName);
            if (index + 1 >= workbook.Worksheets.Count)
                sheet.Move(After: workbook.Worksheets[workbook.Worksheets.Count]);
            else
                sheet.Move(Before: workbook.Worksheets[index + 1]);
        }

        internal static void ProtectSheet(Application excel, string sheetName, SheetProtectionOptionsEnum options, string password) =>
            GetSheet(excel.ActiveWorkbook, sheetName).Protect(password,
                AllowFormattingCells: options.HasFlag(SheetProtectionOptionsEnum.AllowFormattingCells),
                AllowFormattingColumns: options.HasFlag(SheetProtectionOptionsEnum.AllowFormattingColumns),
                AllowFormattingRows: options.HasFlag(SheetProtectionOptionsEnum.AllowFormattingRows),
                AllowInsertingColumns: options.HasFlag(SheetProtectionOptionsEnum.AllowInsertingColumns),
                AllowInsertingRows: options.HasFlag(SheetProtectionOptionsEnum.AllowInsertingRows),
                AllowInsertingHyperlinks: options.HasFlag(SheetProtectionOptionsEnum.AllowInsertingHyperlinks),
                AllowDeletingColumns: options.HasFlag(SheetProtectionOptionsEnum.AllowDeletingColumns),
                AllowDeletingRows: options.HasFlag(SheetProtectionOptionsEnum.AllowDeletingRows),
                AllowSorting: options.HasFlag(SheetProtectionOptionsEnum.AllowSorting),
                AllowFiltering: options.HasFlag(SheetProtectionOptionsEnum.AllowFiltering),
                AllowUsingPivotTables: options.HasFlag(SheetProtectionOptionsEnum.AllowUsingPivotTables));

        internal static void UnprotectSheet(Application excel, string password, string sheetName) =>
            GetSheet(excel.ActiveWorkbook, sheetName).Unprotect(password);

        #endregion

        #region Cells and ranges

        internal static string ReadCell(SerializableApplication excel, string cell, string sheetName, bool formula)
        {
            var range = GetSheet(excel, sheetName).get_Range(cell);
            return Convert.ToString(formula ? range.Formula : range.Text);
        }

        internal static void WriteCell(SerializableApplication excel, string data, string cell, string sheetName) =>
            GetSheet(excel, sheetName).get_Range(cell).Value2 = data;

        internal static void WriteRangeWithValue(SerializableApplication excel, string range, string value, string sheetName) =>
            GetSheet(excel, sheetName).get_Range(range).Value2 = value;

        internal static DataTable ReadRange(SerializableApplication excel, string range, bool addHeaders, string sheetName)
        {
            var values = GetSheet(excel, sheetName).get_Range(range).Value2;
            return ToTable(values as object[,] ?? new[,] { { values } }, addHeaders ? 0 : -1, addHeaders ? 1 : 0);
        }

        internal static DataTable OldReadRange(Application excel, string range, bool addHeaders, string sheetName) =>
            ReadRange(new SerializableApplication(excel), range, addHeaders, sheetName);

        /// <summary> Reads the body rows; column names come from the header range when there is one. </summary>
        internal static DataTable ReadRange(SerializableApplication excel, string sheetName, ExcelRange bodyRange, ExcelRange headerRange)
        {
            var sheet = GetSheet(excel, sheetName);
            var body = sheet.get_Range(bodyRange.ToString()).Value2;
            var rows = body as object[,] ?? new[,] { { body } };
            if (headerRange == null)
                return ToTable(rows, -1, 0);
            var header = sheet.get_Range(headerRange.ToString()).Value2;
            var headers = header as object[,] ?? new[,] { { header } };
            var table = ToTable(headers, 0, 1);
            AddRows(table, rows, 0);
            return table;
        }

        /// <summary> The used area of the sheet, from A1 to its last used cell. </summary>
        internal static ExcelRange GetExcelRange(SerializableApplication excel, string sheetName)
        {
            var used = GetSheet(excel, sheetName).UsedRange;
            return new ExcelRange(new ExcelPoint(1, 1), new ExcelPoint(used.Column + used.Columns.Count - 1, used.Row + used.Rows.Count - 1));
        }

        /// <summary> values is one-based; headerRow is the zero-based row naming the columns (-1: none). </summary>
        private static DataTable ToTable(object[,] values, int headerRow, int firstDataRow)
        {
            var table = new DataTable();
            int rowBase = values.GetLowerBound(0), columnBase = values.GetLowerBound(1);
            for (int c = 0; c < values.GetLength(1); c++)
            {
                var name = headerRow >= 0 ? Convert.ToString(values[rowBase + headerRow, columnBase + c]) : null;
                if (string.IsNullOrEmpty(name) || table.Columns.Contains(name))
                    name = "Column" + (c + 1);
                table.Columns.Add(name, typeof(string));
            }
            AddRows(table, values, firstDataRow);
            return table;
        }

        private static void AddRows(DataTable table, object[,] values, int firstRow)
        {
            int rowBase = values.GetLowerBound(0), columnBase = values.GetLowerBound(1);
            for (int r = firstRow; r < values.GetLength(0); r++)
                table.Rows.Add(Enumerable.Range(0, Math.Min(values.GetLength(1), table.Columns.Count))
                    .Select(c => (object)Convert.ToString(values[rowBase + r, columnBase + c])).ToArray());
        }

        internal static void WriteRange(SerializableApplication excel, DataTable dataTable, bool addHeaders, string startCell, string sheetName)
        {
            var start = new ExcelPoint(startCell, true);
            WriteTable(GetSheet(excel, sheetName), dataTable, addHeaders, start.Row, start.Column);
        }

        /// <summary> Writes below the used area (from column A), or from A1 on an empty sheet. </summary>
        internal static void AppendRange(SerializableApplication excel, DataTable dataTable, bool addHeaders, string sheetName)
        {
            var sheet = GetSheet(excel, sheetName);
            var used = sheet.UsedRange;
            var empty = used.Count == 1 && used.Value2 == null;
            WriteTable(sheet, dataTable, addHeaders, empty ? 1 : used.Row + used.Rows.Count, 1);
        }

        private static void WriteTable(Worksheet sheet, DataTable dataTable, bool addHeaders, int row, int column)
        {
            int offset = addHeaders ? 1 : 0;
            if (dataTable.Columns.Count == 0 || dataTable.Rows.Count + offset == 0)
                return;
            var values = new object[dataTable.Rows.Count + offset, dataTable.Columns.Count];
            for (int c = 0; c < dataTable.Columns.Count; c++)
            {
                if (addHeaders)
                    values[0, c] = dataTable.Columns[c].ColumnName;
                for (int r = 0; r < dataTable.Rows.Count; r++)
                    values[r + offset, c] = dataTable.Rows[r][c] is DBNull ? null : dataTable.Rows[r][c];
            }
            sheet.get_Range(sheet.Cells[row, column], sheet.Cells[row + values.GetLength(0) - 1, column + values.GetLength(1) - 1]).Value2 = values;
        }

        internal static void SelectRange(SerializableApplication excel, string range, string sheetName)
        {
            var sheet = GetSheet(excel, sheetName);
            sheet.Activate();
            sheet.get_Range(range).Select();
        }

        /// <summary> Option 1 (workbook) adds the name to the workbook's names, otherwise the range is named directly. </summary>
        internal static void SetRangeName(SerializableApplication excel, string range, string sheetName, string rangeName, bool toWorkbook)
        {
            if (string.IsNullOrEmpty(rangeName))
                throw new ArgumentException(Resources.Exception_RangeNameEmpty);
            var target = GetSheet(excel, sheetName).get_Range(range);
            if (toWorkbook)
                Book(excel).Names.Add(rangeName, target);
            else
                target.Name = rangeName;
        }

        /// <summary> An empty new name deletes the name. </summary>
        internal static void RangeNameRenameOrDelete(SerializableApplication excel, string rangeName, string newName)
        {
            var name = Book(excel).Names.Cast<Name>().FirstOrDefault(n => n.NameLocal == rangeName)
                ?? throw new ArgumentException(string.Format(Resources.Error_RangeNameNotFound, rangeName));
            if (string.IsNullOrEmpty(newName))
                name.Delete();
            else
                name.NameLocal = newName;
        }

        /// <summary> Keeps the first row of each value in the column (a letter) within the used area. </summary>
        internal static void DistinctRowsByColumn(SerializableApplication excel, string sheetName, string column)
        {
            var sheet = GetSheet(excel, sheetName);
            var used = sheet.UsedRange;
            var index = sheet.Cells[1, column.Trim().ToUpper()].Column - used.Column + 1;
            used.RemoveDuplicates(index, XlYesNoGuess.xlNo);
        }

        #endregion

        #region Rows and columns

        internal static void AddEmptyRow(SerializableApplication excel, string sheetName, int row, int count) => Rows(excel, sheetName, row, count).Insert();

        internal static void DeleteRow(SerializableApplication excel, string sheetName, int row, int count) => Rows(excel, sheetName, row, count).Delete();

        private static Microsoft.Office.Interop.Excel.Range Rows(SerializableApplication excel, string sheetName, int row, int count)
        {
            var sheet = GetSheet(excel, sheetName);
            return sheet.get_Range(sheet.Cells[row, 1], sheet.Cells[row + count - 1, 1]).EntireRow;
        }

        internal static void InsertColumn(SerializableApplication excel, string sheetName, int column, int count) => Columns(excel, sheetName, column, count).Insert();

        internal static void InsertColumn(SerializableApplication excel, string sheetName, string column, int count) =>
            Columns(excel, sheetName, ColumnNumber(excel, sheetName, column), count).Insert();

        internal static void InsertColumnByValue(SerializableApplication excel, string sheetName, string value, int count) =>
            Columns(excel, sheetName, FindColumn(excel, sheetName, value), count).Insert();

        internal static void DeleteColumn(SerializableApplication excel, string sheetName, int column, int count) => Columns(excel, sheetName, column, count).Delete();

        internal static void DeleteColumn(SerializableApplication excel, string sheetName, string column, int count) =>
            Columns(excel, sheetName, ColumnNumber(excel, sheetName, column), count).Delete();

        internal static void DeleteColumnByValue(SerializableApplication excel, string sheetName, string value, int count) =>
            Columns(excel, sheetName, FindColumn(excel, sheetName, value), count).Delete();

        private static Microsoft.Office.Interop.Excel.Range Columns(SerializableApplication excel, string sheetName, int column, int count)
        {
            var sheet = GetSheet(excel, sheetName);
            return sheet.get_Range(sheet.Cells[1, column], sheet.Cells[1, column + count - 1]).EntireColumn;
        }

        private static int ColumnNumber(SerializableApplication excel, string sheetName, string letters) =>
            GetSheet(excel, sheetName).Cells[1, letters.Trim().ToUpper()].Column;

        /// <summary> The column of the first used cell showing the value. </summary>
        private static int FindColumn(SerializableApplication excel, string sheetName, string value) =>
            GetSheet(excel, sheetName).UsedRange.Find(value)?.Column ?? throw new ArgumentException(string.Format(Resources.Exception_ValueNotFound, value));

        #endregion

        #region Pivot and macros

        /// <summary> Row, column and value fields are comma-separated header names of the source range. </summary>
        internal static void CreateNewPivot(SerializableApplication excel, string range, string tableName, string resultCell, string rowFields,
            string columnFields, string valueFields, string sheetName, XlConsolidationFunctionType function, bool onNewPage)
        {
            var workbook = Book(excel);
            var sheet = GetSheet(workbook, sheetName);
            var source = sheet.get_Range(range);
            var target = onNewPage ? workbook.Worksheets.Add() : sheet;
            var table = workbook.PivotCaches().Create(XlPivotTableSourceType.xlDatabase, source).CreatePivotTable(target.get_Range(resultCell), tableName);
            foreach (var field in Split(rowFields))
                table.PivotFields(field).Orientation = XlPivotFieldOrientation.xlRowField;
            foreach (var field in Split(columnFields))
                table.PivotFields(field).Orientation = XlPivotFieldOrientation.xlColumnField;
            foreach (var field in Split(valueFields))
                table.AddDataField(table.PivotFields(field), Function: (XlConsolidationFunction)(int)function);
        }

        private static IEnumerable<string> Split(string fields) =>
            fields.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        /// <summary> Runs a macro of the workbook; its error comes back beside the result instead of being thrown. </summary>
        internal static (object, Exception) RunMacrosInBook(SerializableApplication excel, string sheetName, string macroName, object[] parameters, CancellationToken token)
        {
            try
            {
                token.ThrowIfCancellationRequested();
                GetSheet(excel, sheetName).Activate();
                return (excel.Application.Run(macroName, parameters), null);
            }
            catch (Exception e)
            {
                return (null, e);
            }
        }

        /// <summary>
        /// Adds the VBA code (or the code in the file at codeOrPath) as a module, runs its first
        /// Sub/Function and removes the module again.
        /// </summary>
        internal static (object, Exception) CreateThenRunMacros(SerializableApplication excel, string sheetName, string codeOrPath, object[] parameters, bool isPath, CancellationToken token)
        {
            var code = isPath ? File.ReadAllText(codeOrPath) : codeOrPath;
            var macro = Regex.Match(code, @"(?:Sub|Function)\s+(\w+)", RegexOptions.IgnoreCase);
            if (!macro.Success)
                return (null, new ArgumentException(Resources.Exception_ParametersEmpty));
            var components = Book(excel).VBProject.VBComponents;
            var module = components.Add(vbext_ComponentType.vbext_ct_StdModule);
            try
            {
                module.CodeModule.AddFromString(code);
                return RunMacrosInBook(excel, sheetName, macro.Groups[1].Value, parameters, token);
            }
            finally
            {
                components.Remove(module);
            }
        }

        #endregion

        #region Styles

        private static readonly (int Excel, XLEnums.HorizontalAlignment Value)[] HAlign =
        {
            ((int)XlHAlign.xlHAlignGeneral, XLEnums.HorizontalAlignment.General), ((int)XlHAlign.xlHAlignLeft, XLEnums.HorizontalAlignment.Left),
            ((int)XlHAlign.xlHAlignCenter, XLEnums.HorizontalAlignment.Center), ((int)XlHAlign.xlHAlignRight, XLEnums.HorizontalAlignment.Right),
            ((int)XlHAlign.xlHAlignJustify, XLEnums.HorizontalAlignment.Justify), ((int)XlHAlign.xlHAlignFill, XLEnums.HorizontalAlignment.Fill),
            ((int)XlHAlign.xlHAlignCenterAcrossSelection, XLEnums.HorizontalAlignment.CenterSelection), ((int)XlHAlign.xlHAlignDistributed, XLEnums.HorizontalAlignment.Distributed),
        };

        private static readonly (int Excel, XLEnums.VerticalAlignment Value)[] VAlign =
        {
            ((int)XlVAlign.xlVAlignTop, XLEnums.VerticalAlignment.Top), ((int)XlVAlign.xlVAlignCenter, XLEnums.VerticalAlignment.Center),
            ((int)XlVAlign.xlVAlignBottom, XLEnums.VerticalAlignment.Bottom), ((int)XlVAlign.xlVAlignJustify, XLEnums.VerticalAlignment.Justify),
            ((int)XlVAlign.xlVAlignDistributed, XLEnums.VerticalAlignment.Distributed),
        };

        private static readonly (int Excel, XLEnums.FontUnderlineType Value)[] Underlines =
        {
            ((int)XlUnderlineStyle.xlUnderlineStyleNone, XLEnums.FontUnderlineType.None), ((int)XlUnderlineStyle.xlUnderlineStyleSingle, XLEnums.FontUnderlineType.Single),
            ((int)XlUnderlineStyle.xlUnderlineStyleDouble, XLEnums.FontUnderlineType.Double), ((int)XlUnderlineStyle.xlUnderlineStyleSingleAccounting, XLEnums.FontUnderlineType.SingleAccounting),
            ((int)XlUnderlineStyle.xlUnderlineStyleDoubleAccounting, XLEnums.FontUnderlineType.DoubleAccounting),
        };

        private static readonly (XlLineStyle Excel, XLEnums.BorderStyle Value)[] Lines =
        {
            (XlLineStyle.xlContinuous, XLEnums.BorderStyle.Continuous), (XlLineStyle.xlDash, XLEnums.BorderStyle.Dash), (XlLineStyle.xlDashDot, XLEnums.BorderStyle.DashDot),
            (XlLineStyle.xlDashDotDot, XLEnums.BorderStyle.DashDotDot), (XlLineStyle.xlDot, XLEnums.BorderStyle.Dot), (XlLineStyle.xlDouble, XLEnums.BorderStyle.Double),
            (XlLineStyle.xlLineStyleNone, XLEnums.BorderStyle.LineStyleNone), (XlLineStyle.xlSlantDashDot, XLEnums.BorderStyle.SlantDashDot),
        };

        private static readonly (XlBorderWeight Excel, BorderWeight Value)[] Weights =
        {
            (XlBorderWeight.xlHairline, BorderWeight.Hairline), (XlBorderWeight.xlThin, BorderWeight.Thin),
            (XlBorderWeight.xlMedium, BorderWeight.Medium), (XlBorderWeight.xlThick, BorderWeight.Thick),
        };

        internal static CellProperties GetCellStyle(SerializableApplication excel, string sheetName, string cell) =>
            ReadStyle(GetSheet(excel, sheetName).get_Range(cell));

        internal static Dictionary<string, CellProperties> GetCellsRangeStyle(SerializableApplication excel, string sheetName, string range) =>
            GetSheet(excel, sheetName).get_Range(range).Cells.Cast<Microsoft.Office.Interop.Excel.Range>()
                .ToDictionary(c => c.get_Address(false, false), ReadStyle);

        private static CellProperties ReadStyle(Microsoft.Office.Interop.Excel.Range cell)
        {
            var font = cell.Font;
            Border ReadBorder(XlBordersIndex index)
            {
                var border = cell.Borders[index];
                var line = (XlLineStyle)Convert.ToInt32(border.LineStyle);
                return new Border(line == XlLineStyle.xlLineStyleNone ? BorderWeight.None : Weights.First(w => (int)w.Excel == Convert.ToInt32(border.Weight)).Value,
                    ColorTranslator.FromOle(Convert.ToInt32(border.Color)), Lines.First(l => l.Excel == line).Value);
            }
            return new CellProperties(
                CellProperties.ConvertFromBool(cell.ShrinkToFit is true), CellProperties.ConvertFromBool(cell.Locked is true),
                HAlign.First(a => a.Excel == Convert.ToInt32(cell.HorizontalAlignment)).Value, CellProperties.ConvertFromBool(cell.WrapText is true),
                VAlign.First(a => a.Excel == Convert.ToInt32(cell.VerticalAlignment)).Value,
                Convert.ToInt16(cell.Orientation), Convert.ToInt16(cell.IndentLevel), Convert.ToString(cell.NumberFormat), XLEnums.NumberFormat.NoChanges,
                new FontExcel(Convert.ToDouble(font.Size), Convert.ToString(font.Name), CellProperties.ConvertFromBool(font.Bold is true),
                    CellProperties.ConvertFromBool(font.Italic is true), CellProperties.ConvertFromBool(font.Strikethrough is true),
                    Underlines.First(u => u.Excel == Convert.ToInt32(font.Underline)).Value, ColorTranslator.FromOle(Convert.ToInt32(font.Color))),
                ColorTranslator.FromOle(Convert.ToInt32(cell.Interior.Color)),
                new CellBorders(ReadBorder(XlBordersIndex.xlEdgeLeft), ReadBorder(XlBordersIndex.xlEdgeRight),
                    ReadBorder(XlBordersIndex.xlEdgeTop), ReadBorder(XlBordersIndex.xlEdgeBottom)));
        }

        /// <summary> Applies every part of the properties that is not NoChanges/null to the range. </summary>
        internal static void SetRangeStyle(SerializableApplication excel, string sheetName, string range, CellProperties p)
        {
            var target = GetSheet(excel, sheetName).get_Range(range);
            if (p.ShrinkToFit != BoolWithUnchange.NoChanges) target.ShrinkToFit = CellProperties.ConvertToBool(p.ShrinkToFit);
            if (p.IsLocked != BoolWithUnchange.NoChanges) target.Locked = CellProperties.ConvertToBool(p.IsLocked);
            if (p.WrapText != BoolWithUnchange.NoChanges) target.WrapText = CellProperties.ConvertToBool(p.WrapText);
            if (p.HorizontalAlignment != XLEnums.HorizontalAlignment.NoChanges) target.HorizontalAlignment = HAlign.First(a => a.Value == p.HorizontalAlignment).Excel;
            if (p.VerticalAlignment is not (XLEnums.VerticalAlignment.NoChanges or XLEnums.VerticalAlignment.None)) target.VerticalAlignment = VAlign.First(a => a.Value == p.VerticalAlignment).Excel;
            if (p.Rotation.HasValue) target.Orientation = (int)p.Rotation.Value;
            if (p.Indention.HasValue) target.IndentLevel = (int)p.Indention.Value;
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
            if (format != null) target.NumberFormat = format;
            if (p.ForegroundColor is Color fill) target.Interior.Color = ColorTranslator.ToOle(fill);
            if (p.FontExcel is FontExcel f)
            {
                var font = target.Font;
                if (f.FontHeight.HasValue) font.Size = f.FontHeight.Value;
                if (!string.IsNullOrEmpty(f.FontName)) font.Name = f.FontName;
                if (f.IsBold != BoolWithUnchange.NoChanges) font.Bold = CellProperties.ConvertToBool(f.IsBold);
                if (f.IsItalic != BoolWithUnchange.NoChanges) font.Italic = CellProperties.ConvertToBool(f.IsItalic);
                if (f.IsStrikeout != BoolWithUnchange.NoChanges) font.Strikethrough = CellProperties.ConvertToBool(f.IsStrikeout);
                if (f.Underline != XLEnums.FontUnderlineType.NoChanges) font.Underline = Underlines.First(u => u.Value == f.Underline).Excel;
                if (f.TextColor is Color text) font.Color = ColorTranslator.ToOle(text);
            }
            void WriteBorder(Border border, XlBordersIndex index)
            {
                if (border == null) return;
                var edge = target.Borders[index];
                if (border.BorderStyle != XLEnums.BorderStyle.NoChanges) edge.LineStyle = (int)Lines.First(l => l.Value == border.BorderStyle).Excel;
                if (border.BorderWeight is not (BorderWeight.NoChanges or BorderWeight.None)) edge.Weight = (int)Weights.First(w => w.Value == border.BorderWeight).Excel;
                if (border.BorderColor is Color color) edge.Color = ColorTranslator.ToOle(color);
            }
            WriteBorder(p.CellBorders?.LeftBorder, XlBordersIndex.xlEdgeLeft);
            WriteBorder(p.CellBorders?.RightBorder, XlBordersIndex.xlEdgeRight);
            WriteBorder(p.CellBorders?.TopBorder, XlBordersIndex.xlEdgeTop);
            WriteBorder(p.CellBorders?.BottomBorder, XlBordersIndex.xlEdgeBottom);
        }

        #endregion
    }
}
