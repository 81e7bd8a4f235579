/*
 * Reads a workbook file through NPOI and turns a sheet into its size and a grid of cell models
 * placed in pixels, with text, font size, borders and merged-cell outlines. GetSheetCells walks
 * each row and column, adding widths to Left across a row and heights to Top down the rows. Each
 * cell's position is therefore the sum of the widths or heights before it. The column count comes
 * from scanning only the first MaxScaningRowCount rows. Sizes are converted from Excel units with
 * the constants below. GetSheetSize and GetSheetCells return empty results when the workbook or
 * sheet cannot be opened.
 */
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Linq;
using VALVINOR.Core;
using VALVINOR.Core.Excel;

namespace Activities.CommonExcel
{
    public class ExternalExcelActivityHelper : IExcelActivityHelper
    {
        #region Константы

        /// <summary>
        /// Ширина колонки по умолчанию в excel.
        /// Нужно для преобразования ширины колонки из excel в ширину в пикселях
        /// </summary>
        private const int DefaultWidthColumn = 64;

        /// <summary>
        /// Насколько ширина и высота в excel и в BR отличаются
        /// </summary>
        private const float ExcelWidhtHeightOffset = 5f;
        /// <summary>
        /// Количество единиц виртуального символа в excel
        /// </summary>
        private const float ExcelThSize = 256f;
        /// <summary>
        /// Points per inch; dividing ExcelDpiDefault by it turns a row height in points into
        /// pixels.
        /// </summary>
        private const float ExcelUnitSize = 72f;

        /// <summary>
        /// 96 DPI считается "эталонным", то есть pt и пиксели в меньшей степени отличаются при этом
        /// https://learn.microsoft.com/ru-ru/office/vba/api/excel.range.height
        /// </summary>
        private const float ExcelDpiDefault = 96f;

        /// <summary>
        /// Коэффициент для упрощенного вычисления максимального количества символов в ячейке определенной ширины с известным размером шрифта
        /// </summary>
        private const float ExcelFontWidthMultiplier = 0.525f;
        /// <summary>
        /// Количество строк, по которым будет вычисляться количество колонок
        /// </summary>
        private const int MaxScaningRowCount = 20;

        /// <summary>
        /// Font size used for every column width conversion, whatever the cell's own font is.
        /// </summary>
        private const int DefaultSizeFont = 12;

        /// <summary>
        /// One shared default border object is given to many cells; CalculateBorders builds new
        /// instances and never changes this one.
        /// </summary>
        private static readonly ExcelCellThickness _defaultThickness = new ExcelCellThickness();

        #endregion

        /// <summary>
        /// Opens the file without create, so a missing file throws from NPOIOpenExcel; names are
        /// returned in sheet index order.
        /// </summary>
        public List<string> GetSheetNames(string pathToWorkbook)
        {
            List<string> sheetNames = new List<string>();

            CommonExcelWorkbook workbook = new CommonExcelWorkbook(pathToWorkbook);
            NPOI.SS.UserModel.IWorkbook workbookNPOI = workbook.GetNpoiWorkbook();

            for (int i = 0; i < workbookNPOI.NumberOfSheets; i++)
            {
                sheetNames.Add(workbookNPOI.GetSheetName(i));
            }

            return sheetNames;
        }

        /// <summary>
        /// Row count is LastRowNum + 1; for example, a sheet whose last row has index 9 reports 10
        /// rows. Any exception, including an unknown sheet name for which GetSheet returns null,
        /// yields 0 by 0.
        /// </summary>
        public ExcelSheetSize GetSheetSize(string pathToWorkbook, string sheetName)
        {
            try
            {
                CommonExcelWorkbook workbook = new CommonExcelWorkbook(pathToWorkbook);
                ISheet sheet = workbook.GetNpoiWorkbook(false).GetSheet(sheetName);

                return new ExcelSheetSize
                {
                    Rows = sheet.LastRowNum + 1,
                    Columns = GetColumnCount(sheet)
                };
            }
            catch
            {
                return new ExcelSheetSize() { Rows = 0, Columns = 0 };
            }
        }

        public ExcelWorkbookCellsModel GetSheetCells(string pathToWorkbook, string sheetName)
        {
            // Empty model returned when the file cannot be opened or the sheet is not found.
            ExcelWorkbookCellsModel returnableModel = new ExcelWorkbookCellsModel { Cells = new ExcelCellModel[0, 0], MergedCells = new bool[0, 0] };

            IWorkbook workbook;
            ISheet sheet;
            try
            {
                workbook = new CommonExcelWorkbook(pathToWorkbook).GetNpoiWorkbook();
                sheet = workbook.GetSheet(sheetName);
                if (sheet == null) return returnableModel;
            }
            catch
            {
                return returnableModel;
            }

            int rows = sheet.LastRowNum + 1;
            int colms = GetColumnCount(sheet);
            // These precomputed widths are used only for rows that do not exist; existing rows
            // compute each column's width again below, with the same formula.
            var colmsWidth = GetWidthColumns(sheet);
            var cells = new ExcelCellModel[rows, colms];
            var mergedCells = new bool[rows, colms];

            int currentTop = 0;
            for (int i = 0; i < rows; i++)
            {
                int currentLeft = 0;
                int rowHeight = 0;
                IRow row = sheet.GetRow(i);
                // A row that does not exist gets placeholder cells with the column widths, a fixed
                // height of 24 pixels, no text and the default border.
                if (row == null) 
                {
                    for (int j = 0; j < colms; j++)
                    {
                        int width = colmsWidth[j];
                        var newCell = new ExcelCellModel
                        {
                            ExcelCellThickness = _defaultThickness,
                            ColumnIndex = j,
                            RowIndex = i,
                            Width = width,
                            Height = 24,
                            Left = currentLeft,
                            Top = currentTop
                        };
                        cells[i, j] = newCell;
                        currentLeft += width;
                    }
                    currentTop += 24;
                }
                else
                {
                    for (int j = 0; j < colms; j++)
                    {
                        ICell? cell = row.GetCell(j);

                        // A cell that is missing or has no style falls back to font index 0.
                        int fontSize = GetFontSizeFromFontIndex(workbook, cell?.CellStyle?.FontIndex ?? 0);

                        int columnWidth = (int)sheet.GetColumnWidth(j);
                        int width = GetColumnWidthInPixels(columnWidth, DefaultSizeFont);
                        // For a stored width of 0 the formula gives round(0 + 5) = 5 pixels; 66 is
                        // used instead.
                        if (columnWidth == 0)
                        {
                            width = 66;
                        }


                        // Every cell in the row gets the same height, and that value moves Top
                        // down after the row.
                        rowHeight = GetRowHeightInPixels(row);
                        var newCell = new ExcelCellModel
                        {
                            ExcelCellThickness = _defaultThickness,
                            ColumnIndex = j,
                            RowIndex = i,
                            Width = width,
                            Height = rowHeight,
                            Left = currentLeft,
                            Top = currentTop,
                            BorderLeft = (short)(cell?.CellStyle?.BorderLeft ?? 0),
                            BorderTop = (short)(cell?.CellStyle?.BorderTop ?? 0),
                            BorderRight = (short)(cell?.CellStyle?.BorderRight ?? 0),
                            BorderBottom = (short)(cell?.CellStyle?.BorderBottom ?? 0),
                            Text = cell?.ToString(),
                            FontSize = fontSize
                        };
                        // Order is the sum of the four border style values; a cell with no borders
                        // gets 0.
                        newCell.Order = newCell.BorderLeft + newCell.BorderTop + newCell.BorderRight + newCell.BorderBottom;

                        // Cells inside a merged region are flagged, and their thickness is
                        // replaced by an outline on the region's outer edges only.
                        CellRangeAddress? mergedRange = IsCellInMergedRange(sheet, i, j);
                        if (mergedRange != null)
                        {
                            mergedCells[i, j] = true;
                            newCell.ExcelCellThickness = CalculateBorders(mergedRange, i, j);
                        }
                        cells[i, j] = newCell;
                        currentLeft += width;
                    }
                    currentTop += rowHeight;
                }
            }

            return new ExcelWorkbookCellsModel { Cells = cells, MergedCells = mergedCells };
        }

        /// <summary>
        /// Sets 1 on each side where the cell lies on an edge of the merged range. For a range over
        /// rows 2 to 3 and columns 0 to 1, cell (2,0) gets Left and Top, and cell (3,1) gets Right
        /// and Bottom.
        /// </summary>
        private ExcelCellThickness CalculateBorders(CellRangeAddress mergedRange, int rowIndex, int columnIndex)
        {
            ExcelCellThickness border = new ExcelCellThickness { IsDefault = false };

            if (columnIndex == mergedRange.FirstColumn)
            {
                border.Left = 1;
            }
            if (columnIndex == mergedRange.LastColumn)
            {
                border.Right = 1;
            }
            if (rowIndex == mergedRange.FirstRow)
            {
                border.Top = 1;
            }
            if (rowIndex == mergedRange.LastRow)
            {
                border.Bottom = 1;
            }
            return border;
        }

        /// <summary>
        /// LastCellNum is one past the last cell index, so the largest value over the scanned rows
        /// is a column count. Rows that do not exist count as 0, and columns used only by rows
        /// after the first 20 are not counted.
        /// </summary>
        private int GetColumnCount(ISheet sheet)
        {
            int numberOfCheckingRows = Math.Min(sheet.LastRowNum + 1, MaxScaningRowCount);

            short maxColumnIndex = sheet.GetRow(0)?.LastCellNum ?? 0;
            for (int i = 0; i < numberOfCheckingRows; i++)
            {
                IRow? row = sheet.GetRow(i);
                short curLastCellNum = row?.LastCellNum ?? 0;
                if (curLastCellNum > maxColumnIndex)
                {
                    maxColumnIndex = curLastCellNum;
                }
            }

            return maxColumnIndex;
        }

        /// <summary>
        /// Repeats the column scan from GetColumnCount. It then maps each column index from 0 up to
        /// that count minus 1 to its pixel width, using 66 for a stored width of 0.
        /// </summary>
        private Dictionary<int, int> GetWidthColumns(ISheet sheet)
        {
            Dictionary<int, int> columnsWidth = new Dictionary<int, int>();


            int numberOfCheckingRows = Math.Min(sheet.LastRowNum + 1, MaxScaningRowCount);

            short maxColumnIndex = sheet.GetRow(0)?.LastCellNum ?? 0;
            for (int i = 0; i < numberOfCheckingRows; i++)
            {
                IRow? row = sheet.GetRow(i);
                short curLastCellNum = row?.LastCellNum ?? 0;
                if (curLastCellNum > maxColumnIndex)
                {
                    maxColumnIndex = curLastCellNum;
                }
            }

            for (int i = 0; i < maxColumnIndex; i++)
            {
                int columnWidth = (int)sheet.GetColumnWidth(i);
                int width = GetColumnWidthInPixels(columnWidth, DefaultSizeFont);
                if (columnWidth == 0)
                {
                    width = 66;
                }
                columnsWidth[i] = width;
            }


            return columnsWidth;
        }

        /// <summary>
        /// Font height in points, truncated, plus one; for example, an 11-point font gives 12.
        /// </summary>
        private int GetFontSizeFromFontIndex(IWorkbook workbook, short fontIndex)
        {
            IFont font = workbook.GetFontAt(fontIndex);
            return (int)font.FontHeightInPoints + 1;
        }

        private int GetRowHeightInPixels(IRow row)
        {
            // Points to pixels at 96 DPI plus a fixed 5-pixel offset; for example, a 15-point row
            // gives 15 * 96 / 72 + 5 = 25 pixels.
            return (int)(row.HeightInPoints * ExcelDpiDefault / ExcelUnitSize + ExcelWidhtHeightOffset);
        }

        /// <summary>
        /// Вычисляет ширину колонки в пикселях
        /// </summary>
        /// <param name="columnWidthUnits">ширина колонки в единицах виртуального символа</param>
        /// <param name="fontSize">размер шрифта</param>
        private int GetColumnWidthInPixels(int columnWidthUnits, float fontSize)
        {
            // Width is stored in 1/256ths of a character. At the default size of 12 a character is
            // 12 * 0.525 = 6.3 pixels wide, so 2560 units give 2560 / 256 * 6.3 + 5 = 68 pixels.
            float characterWidth = fontSize * ExcelFontWidthMultiplier;
            return (int)Math.Round(columnWidthUnits / ExcelThSize * characterWidth + ExcelWidhtHeightOffset, 0);
        }

        /// <summary>
        /// Проверяет объедененные ли ячейки, и возвращает диапазон объедененных ячеек
        /// </summary>
        private CellRangeAddress? IsCellInMergedRange(ISheet sheet, int row, int column)
        {
            // Returns the first merged region that contains the cell. All regions are checked for
            // every cell, so the cost grows with cells times regions.
            for (int i = 0; i < sheet.NumMergedRegions; i++)
            {
                CellRangeAddress mergedRange = sheet.GetMergedRegion(i);
                if (mergedRange.IsInRange(row, column))
                {
                    return mergedRange;
                }
            }
            return null;
        }
    }
}
