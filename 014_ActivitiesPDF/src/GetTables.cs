/*
 * Extracts tables from PDF pages with Tabula's spreadsheet algorithm over a PdfPig document.
 * Option 0 returns them as DataTables and option 1 as raw Tabula tables. Execute chooses the
 * pages, collects every table and passes the list to one of two converters. Both converters
 * estimate each column's right border with InditicateLeftBorderCells and place each cell that has
 * text into the nearest column, with a different route when a border comes out as 0. The
 * converters share _defaultColumnIndex, which counts generated column names and is also read while
 * rows are filled, so it is reset after each table.
 */
using VALVINOR.Core.Attributes;
using System;
using System.Collections.Generic;
using Tabula;
using Tabula.Extractors;
using UglyToad.PdfPig;
using VALVINOR.Core;
using Activities.PDF.Properties;
using System.Linq;
using System.Data;

namespace Activities.PDF
{
    [LocalizableScreenName(nameof(Resources.GetTables_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.GetTables_Description), typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), nameof(Resources.GetTables_Option0), nameof(Resources.GetTables_Option1))]
    [LocalizableOptionsDescriptions(typeof(Resources), nameof(Resources.GetTables_Option0_Description), nameof(Resources.GetTables_Option1_Description))]
    [PlatformCompatibility(VALVINOR.Enums.PlatformCompatibilityTypes.Windows, VALVINOR.Enums.PlatformCompatibilityTypes.Linux)]
    [SuggestedForFileTypes(nameof(PDFPath), ".pdf")]
    [PathIndex(90, 70)]
    public class GetTables : PDFBase
    {
        /// <summary>
        /// Prefix for generated column names; GetDefaultColumnName appends the running counter to
        /// it.
        /// </summary>
        private readonly string _defaultColumnName = "Column";

        /// <summary>
        /// Counts the names generated for the current table; the row-filling code compares each
        /// row's empty-cell count against it, and both converters reset it to 0 after each table.
        /// </summary>
        private int _defaultColumnIndex;

        [LocalizableScreenName(nameof(Resources.Path_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GetTables_PDFPath_Description), typeof(Resources))]
        [IsFilePathChooser]
        [IsRequired(true)]
        public string PDFPath { get; set; }

        [LocalizableScreenName(nameof(Resources.GetTables_CountPageToExtract_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GetTables_CountPageToExtract_Description), typeof(Resources))]
        public IEnumerable<int> PagesIndecesToExtract { get; set; }

        [LocalizableScreenName(nameof(Resources.GetTables_UseFirstRowAsColumn_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GetTables_UseFirstRowAsColumn_Description),typeof(Resources))]
        [Options(0)]
        public bool UseFirstRowAsColumn { get; set; } = true;

        [LocalizableScreenName(nameof(Resources.GetTables_Result_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GetTables_Result_Description), typeof(Resources))]
        [Options(0)]
        [IsOut]
        public IEnumerable<DataTable> Result { get; set; }

        [LocalizableScreenName(nameof(Resources.GetTables_Result_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GetTables_Result_Description), typeof(Resources))]
        [Options(1)]
        [IsOut]
        public IEnumerable<Table> PdfTableResult { get; set; }

        public override void Execute(int? optionID)
        {
            // Clip paths are enabled when parsing; the document is disposed when Execute returns,
            // after every page has been extracted.
            using var document = PdfDocument.Open(PDFPath, new ParsingOptions() { ClipPaths = true });
            var extractionAlgorithm = new SpreadsheetExtractionAlgorithm();

            List<Table> resultTables = new();
            // A null list means every page; PdfPig and Tabula number pages from 1, hence the
            // 1-based loop.
            if (this.PagesIndecesToExtract is null)
            {
                for (int i = 1; i <= document.NumberOfPages; i++)
                {
                    resultTables.AddRange(this.ExtractTables(document, extractionAlgorithm, i));
                }
            }
            else
            {
                // User indices are 0-based and all of them are checked before any extraction, so
                // one bad index fails the whole call. A 3-page file accepts 0..2, {0, 2} extracts
                // pages 1 and 3, and an empty list yields no tables.
                if (this.PagesIndecesToExtract.Any(x => x < 0 || x >= document.NumberOfPages))
                {
                    throw new ArgumentException(Resources.GetTables_OutIndexPage_Exception);
                }
                else
                {
                    foreach (var pageIndex in this.PagesIndecesToExtract)
                    {
                        resultTables.AddRange(this.ExtractTables(document, extractionAlgorithm, pageIndex+1));
                    }
                }
            }
            // Option 0 converts to DataTables; every other option, null included, returns the
            // Tabula tables unchanged.
            if (optionID == 0)
            {
                if (UseFirstRowAsColumn)
                {
                    Result = this.ConvertPdfTablesToDataTablesWithFirstRowAsHeader(resultTables);
                    return;
                }
                Result = this.ConvertPdfTablesToDataTables(resultTables);
                return;
            }
            this.PdfTableResult = resultTables;
        }

        public override string GetRepresentation(int? optionID)
        {
            // Any option other than 0, null included, gets option 1's text.
            if (optionID == 0)
            {
                return Resources.GetTables_Representation_Option0;
            }
            return Resources.GetTables_Representation_Option1;
        }

        private List<Table> ExtractTables(PdfDocument document, IExtractionAlgorithm extractionAlgorithm, int pageIndex)
        {
            // pageIndex here is the 1-based page number.
            var page = ObjectExtractor.Extract(document, pageIndex);
            return extractionAlgorithm.Extract(page).ToList();
        }

        private List<DataTable> ConvertPdfTablesToDataTablesWithFirstRowAsHeader(IEnumerable<Table> tables)
        {
            var result = new List<DataTable>();
            // Suffix counter for repeated header names, reset after each table, so headers "Name",
            // "Name" become "Name" and "Name1".
            int indexToDuplicatedNameColumn = 0;
            foreach (var table in tables)
            {
                // Tables with fewer than two rows are dropped, because the first row is used up as
                // the header.
                if (table.Rows.Count >= 2)
                {
                    var dt = new DataTable();
                    var positions = InditicateLeftBorderCells(table);
                    // A border of 0 means some column's edge was not found, so cells are matched
                    // against the header cells' right edges instead.
                    if (positions.Any(x => x == 0))
                    {
                        PrepeareTableToDataTableUseHeaderCoordinates(indexToDuplicatedNameColumn, table, dt);
                    }
                    else
                    {
                        foreach (var cell in table.Rows[0])
                        {
                            var cellName = cell.GetText();
                            // Blank headers get generated names (Column1, Column2, ...), and line
                            // breaks inside a header are flattened to spaces.
                            cellName = string.IsNullOrWhiteSpace(cellName) ? GetDefaultColumnName() : cellName.Replace(Environment.NewLine, " ");
                            dt.Columns.Add(dt.Columns.Contains(cellName) ? $"{cellName}{++indexToDuplicatedNameColumn}" : cellName);
                        }
                        // false skips row 0, which already supplied the column names.
                        this.AddRowFromTableWithPrepearPosition(table, dt, positions, false);
                    }

                    result.Add(dt);
                    _defaultColumnIndex = 0;
                    indexToDuplicatedNameColumn = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// indexToDuplicatedNameColumn is passed by value, so suffixes counted here do not return
        /// to the caller.
        /// </summary>
        private void PrepeareTableToDataTableUseHeaderCoordinates(int indexToDuplicatedNameColumn, Table table, DataTable dt)
        {
            Dictionary<double, string> keyValuePairs = new();
            foreach (var cell in table.Rows[0])
            {
                var cellName = cell.GetText();
                cellName = string.IsNullOrWhiteSpace(cellName) ? GetDefaultColumnName() : cellName.Replace(Environment.NewLine, " ");
                cellName = dt.Columns.Contains(cellName) ? $"{cellName}{++indexToDuplicatedNameColumn}" : cellName;
                dt.Columns.Add(cellName);
                // Keys are the header right edges, so two header cells with the same right edge
                // would make Add throw.
                keyValuePairs.Add(cell.BoundingBox.Right, cellName);
            }
            for (int i = 1; i < table.RowCount; i++)
            {
                var row = dt.NewRow();
                // If the row's empty-cell count equals the number of generated names, the row is
                // copied in order; otherwise each cell with text goes to the column whose header
                // right edge is nearest its own.
                if (table.Rows[i].Count(x => x.TextElements.Count == 0) != _defaultColumnIndex)
                {
                    foreach (var cell in table.Rows[i].Where(x => x.TextElements.Count != 0))
                    {
                        var keyValue = FindTheClosestValue(keyValuePairs.Keys, cell.BoundingBox.Right);
                        row[keyValuePairs[keyValue]] = cell.GetText();
                    }
                }
                else
                {
                    // ItemArray fills columns by position, so DataRow rejects a row that has more
                    // cells than the table has columns.
                    row.ItemArray = table.Rows[i].Select(x => x.GetText()).ToArray();
                }
                dt.Rows.Add(row);
            }
        }

        private List<DataTable> ConvertPdfTablesToDataTables(IEnumerable<Table> tables)
        {
            var result = new List<DataTable>();
            foreach (var table in tables)
            {
                var dt = new DataTable();
                // Columns match the widest row and are all named Column1..N, which also leaves
                // _defaultColumnIndex at N for the row checks below.
                var maxColumnCount = table.Rows.Max(x => x.Count);
                for (int i = 0; i < maxColumnCount; i++)
                {
                    dt.Columns.Add(GetDefaultColumnName());
                }
                var cellsPositions = this.InditicateLeftBorderCells(table);
                // When a border is 0, every row, the first included, is copied cell by cell by
                // position.
                if (cellsPositions.Any(x => x == 0))
                {
                    foreach (var cellRow in table.Rows)
                    {
                        var row = dt.NewRow();
                        row.ItemArray = cellRow.Select(x => x.GetText()).ToArray();
                        dt.Rows.Add(row);
                    }
                }
                else
                {
                    // true keeps row 0 as data, because this path takes no header.
                    AddRowFromTableWithPrepearPosition(table, dt, cellsPositions, true);
                }
                result.Add(dt);
                _defaultColumnIndex = 0;
            }
            return result;
        }

        private void AddRowFromTableWithPrepearPosition(Table table, DataTable dt, double[] positions, bool withFirstRow)
        {
            for (int i = withFirstRow ? 0 : 1; i < table.RowCount; i++)
            {
                var row = dt.NewRow();
                // In the header-less path _defaultColumnIndex equals N, so a row with N empty
                // cells is copied as it is; otherwise cells with text are placed by their right
                // edge against the border array.
                if (table.Rows[i].Count(x => x.TextElements.Count == 0) != _defaultColumnIndex)
                {
                    foreach (var cell in table.Rows[i].Where(x => x.TextElements.Count != 0))
                    {
                        // With positions [100, 200, 300], a cell ending at 195 gets index 1, the
                        // second column.
                        var index = FindPositionTheClosestValue(positions, cell.BoundingBox.Right);
                        row[index] = cell.GetText();
                    }
                }
                else
                {
                    row.ItemArray = table.Rows[i].Select(x => x.GetText()).ToArray();
                }
                dt.Rows.Add(row);
            }
        }

        private string GetDefaultColumnName()
        {
            // Pre-increment, so the first call after a reset returns "Column1".
            return this._defaultColumnName + (++_defaultColumnIndex).ToString();
        }

        /// <summary>
        /// Walks the values in enumeration order and stops at the first one that is no closer, so
        /// it expects ascending values, as header edges read left to right are. Keys 100, 200, 300
        /// with x = 190 give distances 90, then 10, then 110, which stops the scan and returns 200.
        /// An empty list returns 0.
        /// </summary>
        private double FindTheClosestValue(IEnumerable<double> list, double x)
        {
            double result = 0;
            double difBetweenResultAndX = double.MaxValue;
            foreach (var item in list)
            {
                var dif = Math.Abs(x - item);
                if (dif < difBetweenResultAndX)
                {
                    result = item;
                    difBetweenResultAndX = dif;
                }
                else
                {
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Same early-stopping scan as FindTheClosestValue, but it returns the position in the
        /// list, or -1 for an empty list.
        /// </summary>
        private int FindPositionTheClosestValue(IEnumerable<double> list, double x)
        {
            double difBetweenResultAndX = double.MaxValue;
            int result = -1;
            for (int i = 0; i < list.Count(); i++)
            {
                var dif = Math.Abs(x - list.ElementAt(i));
                if (dif < difBetweenResultAndX)
                {
                    result = i;
                    difBetweenResultAndX = dif;
                }
                else
                {
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// takes the largest not yet used left cell position in each column as the border of the previous column
        /// </summary>
        /// <param name="table"></param>
        /// <returns>position cells</returns>
        private double[] InditicateLeftBorderCells(Table table)
        {
            // Entry j ends up as the right border of column j: the left edge of column j+1, or the
            // table's right edge for the last column.
            var result = new double[table.ColumnCount];
            result[result.Length - 1] = table.Right;
            // Columns are walked right to left; column 0 has no left neighbour to measure, so the
            // loop stops at 1.
            for (int i = table.ColumnCount - 1; i > 0; i--)
            {
                double secondColumnPosition =  0;
                for (int k = 0; k < table.RowCount; k++)
                {
                    // Values already in the result are skipped so two columns never share the same
                    // border; when a column has no new value, the border stays at 0.
                    if (table[k, i].Left > secondColumnPosition && !result.Contains(table[k, i].Left))
                    {
                        secondColumnPosition = table[k, i].Left;
                    }
                }
                // Three columns whose cells start at 100 and 200, in a table ending at 300, give
                // [100, 200, 300].
                result[i - 1] = secondColumnPosition;
            }
            return result;
        }
    }
}
