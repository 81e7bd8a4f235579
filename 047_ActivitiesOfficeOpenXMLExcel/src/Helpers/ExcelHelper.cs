/*
 * Reads and writes worksheet cells through ClosedXML for the Excel activities. Each entry point
 * first loads the workbook from disk with GetWorksheet, so no workbook is held between calls.
 * Ranges travel as ExcelRange objects built from column-first ExcelPoints, and GetIXLRange turns
 * them into ClosedXML ranges. ReadRangeXML turns cells into strings with CellToString, while
 * AppendRange writes DataTable values back as text and saves.
 */
using VALVINOR.Core.Exceptions;
using System;
using System.Data;
using ExcelCellProperties;
using ClosedXML.Excel;

namespace Activities.Office.OpenXMLExcel.Helpers
{
    static class ExcelHelper
    {
        #region Public Methods

        #region Excel Reading
        public static string DefaultRange => "A1:B1";

        public static ExcelRange GetExcelRangeXML(string excelFileName, string sheetName)
        {
            return GetExcelRangeXML(GetWorksheet(excelFileName, sheetName));
        }

        /// <summary>
        /// Converts the sheet's used area into an ExcelRange, or returns null when the sheet has no
        /// used cells. For cells used from B3 to D7, the result runs from point (2,3) to point
        /// (4,7), column first.
        /// </summary>
        private static ExcelRange GetExcelRangeXML(IXLWorksheet worksheet)
        {
            var range = worksheet.RangeUsed();

            if (range is null) return null;
            var rangeXL = range.RangeAddress;

            ExcelPoint p1 = new ExcelPoint(rangeXL.FirstAddress.ColumnNumber, rangeXL.FirstAddress.RowNumber);
            ExcelPoint p2 = new ExcelPoint(rangeXL.LastAddress.ColumnNumber, rangeXL.LastAddress.RowNumber);

            return new ExcelRange(p1, p2);
        }

        /// <summary>
        /// Builds a DataTable whose columns are named from the header range cells, or from the
        /// column letters of bodyRange when no header range is given, and whose rows hold the body
        /// cells as strings. Column names follow DataTable rules, so two header cells with the same
        /// text make Columns.Add throw DuplicateNameException.
        /// </summary>
        public static DataTable ReadRangeXML(string excelFileName, string sheetName, ExcelRange bodyRange, ExcelRange headerRange = null)
        {
            var targetSheet = GetWorksheet(excelFileName, sheetName);
            var fullIXLRange = GetIXLRange(targetSheet, bodyRange);
            var cellsIXL = fullIXLRange.Cells();

            IXLRange headerIXLrange = null;
            if (headerRange is not null)
                headerIXLrange = GetIXLRange(targetSheet, headerRange);

            //CONFIGURE OUTPUT DATA TABLE
            DataTable dataTable = new DataTable();

            //configure headers

            if (headerIXLrange is not null)
            {
                var headerIXLcells = headerIXLrange.Cells();
                foreach (var cell in headerIXLcells)
                {
                    string data = CellToString(cell);
                    dataTable.Columns.Add(data);
                }
            }
            else if (fullIXLRange is not null)
            {
                var columnsOfRange = fullIXLRange.Columns();
                foreach (var col in columnsOfRange)
                {
                    // Without headers, a body that starts at column C gets columns named C, D and
                    // so on.
                    string data = col.FirstCell().Address.ColumnLetter;
                    dataTable.Columns.Add(data);
                }
            }

            //CONFIGURE ROWS

            var rowsOfRange = fullIXLRange.Rows();

            foreach (var row in rowsOfRange)
            {
                var rowCells = row.Cells();
                // Each row array is sized by the column count, and slots that no body cell fills
                // stay null.
                var dataCells = new Object[dataTable.Columns.Count];

                int i = 0;
                foreach (var cell in rowCells)
                {
                    dataCells[i] = CellToString(cell);
                    i++;
                }
                dataTable.Rows.Add(dataCells);

            }
            return dataTable;
        }
        #endregion Excel Reading

        #region Excel Writing
        internal static void AppendRange(string excelFileName, string sheetName, DataTable dataTable, bool addHeaders)
        {
            var targetSheet = GetWorksheet(excelFileName, sheetName);
            var targetSheetRange = GetExcelRangeXML(targetSheet);

            // Writing starts on the row after the last used row, so data in A1:C5 puts the first
            // appended row at row 6; an empty sheet starts at row 1.
            int rowIndex = targetSheetRange is not null ? targetSheetRange.EndExcelPoint.Row + 1 : 1; //sheet range begins at index 1, not 0

            //headers
            if (addHeaders)
            {
                for (int j = 0; j < dataTable.Columns.Count; j++)
                {
                    // Columns are always written from column A, whatever column the existing data
                    // starts in.
                    targetSheet.Cell(rowIndex, j + 1).Value = dataTable.Columns[j].ColumnName;
                }
                rowIndex++;

            }
            //values
            for (int k = 0; k < dataTable.Rows.Count; k++)
            {
                DataRow dataRow = dataTable.Rows[k];
                for (int dataTableColumnIndex = 0; dataTableColumnIndex < dataTable.Columns.Count; dataTableColumnIndex++)
                {
                    DataColumn dataColumn = dataTable.Columns[dataTableColumnIndex];
                    // The DataRow indexer returns DBNull.Value for missing values, which passes
                    // the null check and is written as an empty string.
                    object obj = dataRow[dataColumn];

                    if (obj != null)
                    {
                        var value = obj.ToString();
                        // Each value is stored as its ToString text, so numbers and dates land in
                        // the sheet as text; row k goes k rows below the first data row.
                        targetSheet.Cell(rowIndex + k, dataTableColumnIndex + 1).Value = value;
                    }
                }
            }

            // Saves the workbook that GetWorksheet opened back to the same path.
            targetSheet.Workbook.Save();
        }
        #endregion Excel Writing

        #endregion Public Methods



        #region Private Methods

        private static IXLWorksheet GetWorksheet(string excelFileName, string sheetName)
        {
            var workBook = new XLWorkbook(excelFileName);

            // A sheet name with no match throws with a localized message that names the sheet.
            if (!workBook.TryGetWorksheet(sheetName, out IXLWorksheet ws))
                throw new Exception(string.Format(Properties.Resources.Exception_SheetNotFound, sheetName));
            
            return ws;
        }

        private static IXLRange? GetIXLRange(IXLWorksheet worksheet, ExcelRange range)
        {
            if (worksheet is null) throw new ArgumentNullException("worksheet");
            if (range is null) throw new ArgumentNullException("range");
            
            // ClosedXML takes first row, first column, last row and last column, which is the
            // reverse of ExcelPoint's column-first order.
            return worksheet.Range(range.StartExcelPoint.Row, range.StartExcelPoint.Column, range.EndExcelPoint.Row, range.EndExcelPoint.Column);
        }

        private static string CellToString(IXLCell cell)
        {
            // Numbers and dates are formatted with the current culture through their default
            // ToString.
            return cell.Value.Type switch
            {
                XLDataType.Blank => cell.Value.GetBlank().ToString(),
                XLDataType.Boolean => cell.Value.GetBoolean().ToString(),
                XLDataType.Number => cell.Value.GetNumber().ToString(),
                XLDataType.Text => cell.Value.ToString(),
                XLDataType.Error => cell.Value.GetError().ToString(),
                XLDataType.DateTime => cell.Value.GetDateTime().ToString(),
                XLDataType.TimeSpan => cell.Value.GetTimeSpan().ToString(),
                _ => cell.Value.ToString(),
            };
        }
        #endregion Private Methods
    }
}
