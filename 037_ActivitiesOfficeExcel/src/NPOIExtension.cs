/*
 * Extension helpers over NPOI sheets and cells. They find cells by A1-style name or by zero-based
 * indexes, measure the column span used by a sheet's rows, collect the cells of a rectangular
 * range, copy a cell's style and blank a cell. The two public GetCell overloads both build a
 * CellReference and pass it to one private overload. The range readers call GetCell for each
 * coordinate, so whether missing rows and cells get created depends on which reader is used. The
 * readers that handle full-column ranges rewrite the row bounds on the caller's range object.
 */
using NPOI.XSSF.UserModel;
using NPOI.SS.Util;
using System.Collections.Generic;
using NPOI.SS.UserModel;
using System;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.Util;
using ExcelCellProperties.Properties;
using System.Collections;
using NPOI.XSSF.Model;
using NPOI.XSSF.Streaming;
using System.Data;
using NPOI.POIFS.Properties;
using System.Reflection;

namespace Activities.Office.Excel
{
    internal static class NPOIExtension
    {
        /// <summary>
        /// Parses an A1-style name into zero-based coordinates, so "B3" becomes row 2, column 1,
        /// before the shared lookup.
        /// </summary>
        internal static ICell GetCell(this ISheet sheet, string cellName, bool withCreate = false)
        {
            CellReference cr = new CellReference(cellName);
            return GetCell(sheet, cr, withCreate);
        }

        /// <summary>
        /// The indexes go to CellReference unchanged, so callers must pass zero-based values.
        /// </summary>
        internal static ICell GetCell(this ISheet sheet, int rowNumber, int columnNumber, bool withCreate = false)
        {
            CellReference cr = new CellReference(rowNumber, columnNumber);
            return GetCell(sheet, cr, withCreate);
        }

        /// <summary>
        /// When the row is missing and withCreate is set, this creates both the row and the cell.
        /// When the row exists, CREATE_NULL_AS_BLANK creates a missing cell as blank even without
        /// withCreate. The result is null only when the row is missing and withCreate is false.
        /// </summary>
        private static ICell GetCell(this ISheet sheet, CellReference cr, bool withCreate = false)
        {
            var row = sheet.GetRow(cr.Row);
            if (row == null && withCreate)
            {
                row = sheet.CreateRow(cr.Row);
                return row.CreateCell(cr.Col);
            }
            return row?.GetCell(cr.Col, MissingCellPolicy.CREATE_NULL_AS_BLANK);
        }

        /// <summary>
        /// Returns the smallest FirstCellNum over all rows. An empty row reports a negative value,
        /// which is clamped to 0, and reaching 0 ends the scan early. A sheet with no rows returns
        /// int.MaxValue.
        /// </summary>
        internal static int GetMinColumnNumber(this ISheet sheet)
        {
            int min = int.MaxValue;
            var rowEnumerator = sheet.GetRowEnumerator();
            while (rowEnumerator.MoveNext())
            {
                if (rowEnumerator.Current is IRow row)
                {
                    min = Math.Min(min, row.FirstCellNum);
                    if (min < 0)
                        min = 0;
                    else if (min == 0)
                        break;
                }
            }
            return min;
        }

        /// <summary>
        /// Returns the largest LastCellNum, which NPOI gives as one past the last cell index, so a
        /// row ending in column C yields 3. A sheet with no rows returns 0.
        /// </summary>
        internal static int GetMaxColumnNumber(this ISheet sheet)
        {
            int max = 0;
            var rowEnumerator = sheet.GetRowEnumerator();
            while (rowEnumerator.MoveNext())
            {
                if (rowEnumerator.Current is IRow row)
                {
                    max = Math.Max(max, row.LastCellNum);
                }
            }
            return max;
        }

        /// <summary>
        /// Returns one cell per column of the range on the given row, creating the row or cells
        /// when absent, so the list length is LastColumn - FirstColumn + 1. For a full-column
        /// range, the row bounds of the passed object are reset to 0 and 65535.
        /// </summary>
        internal static IEnumerable<ICell> ReadCellsByRange_WithEmpty(this ISheet sheet, CellRangeAddress cellRangeAddress, int rowNumber)
        {
            List<ICell> cells = new List<ICell>();
            if (cellRangeAddress.IsFullColumnRange)
            {
                cellRangeAddress.FirstRow = 0;
                cellRangeAddress.LastRow = NPOI.SS.SpreadsheetVersion.EXCEL97.MaxRows - 1;
            }
            for (int c = cellRangeAddress.FirstColumn; c <= cellRangeAddress.LastColumn; c++)
            {
                cells.Add(sheet.GetCell(rowNumber, c, withCreate: true));
            }

            return cells;
        }

        /// <summary>
        /// Nothing is created here: a missing row gives an empty list. Otherwise only existing
        /// cells inside the range are returned, in the row's own iteration order.
        /// </summary>
        internal static IEnumerable<ICell> ReadCellsByRange(this ISheet sheet, CellRangeAddress cellRangeAddress, int rowNumber)
        {
            List<ICell> cells = new List<ICell> { };
            IRow row = sheet.GetRow(rowNumber);
            if (row != null)
                foreach (var cell in row)
                {
                    if (cell == null)
                        continue;
                    if (cellRangeAddress.IsInRange(cell.RowIndex, cell.ColumnIndex))
                    {
                        cells.Add(cell);
                    }
                }
            return cells;
        }

        /// <summary>
        /// Appends the per-row reads from FirstRow through LastRow, so rows without cells add
        /// nothing.
        /// </summary>
        internal static IEnumerable<ICell> ReadCellsByRange(this ISheet sheet, CellRangeAddress cellRangeAddress)
        {
            List<ICell> cells = new List<ICell>() { };
            for (int i = cellRangeAddress.FirstRow; i <= Math.Min(cellRangeAddress.LastRow, cellRangeAddress.LastRow); i++)
            {
                foreach (var cell in sheet.ReadCellsByRange(cellRangeAddress, i)) { cells.Add(cell); }
            }
            return cells;
        }

        /// <summary>
        /// Creates any missing row or cell across the whole range and returns them row by row, so
        /// A1:B2 yields A1, B1, A2, B2. A full-column range covers 65536 rows for each column.
        /// </summary>
        internal static IEnumerable<ICell> GetCellsByRange_WithCreate(this ISheet sheet, CellRangeAddress cellRangeAddress)
        {
            List<ICell> cells = new List<ICell>() { };
            if (cellRangeAddress.IsFullColumnRange)
            {
                cellRangeAddress.FirstRow = 0;
                cellRangeAddress.LastRow = NPOI.SS.SpreadsheetVersion.EXCEL97.MaxRows - 1;
            }
            for (int i = cellRangeAddress.FirstRow; i <= cellRangeAddress.LastRow; i++)
            {
                for (int c = cellRangeAddress.FirstColumn; c <= cellRangeAddress.LastColumn; c++)
                {
                    cells.Add(sheet.GetCell(i, c, true));
                }
            }
            return cells;
        }

        /// <summary>
        /// Creates a new style in the same workbook and copies, by reflection, every readable and
        /// writable property declared on ICellStyle. The font is then set separately through
        /// SetFont. Each call adds one more style to the workbook.
        /// </summary>
        internal static ICellStyle GetCellStyleCopy(this ICell cell)
        {
            Type type = typeof(ICellStyle);
            var target = cell.Sheet.Workbook.CreateCellStyle();
            foreach (var property in type
                .GetProperties()
                .Where(property => property.CanRead && property.CanWrite))
            {
                property.SetValue(target, property.GetValue(cell.CellStyle));
            }
            target.SetFont(cell.CellStyle.GetFont(cell.Sheet.Workbook));
            return target;
        }

        /// <summary>
        /// Sets the value to an empty string and removes any comment, but leaves the cell's style
        /// as it is.
        /// </summary>
        internal static void Clear(this ICell cell)
        {
            cell.SetCellValue("");
            cell.RemoveCellComment();
        }
    }
}
