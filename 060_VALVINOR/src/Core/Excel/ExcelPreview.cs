using System.Collections.Generic;

namespace VALVINOR.Core.Excel
{
    /// <summary>
    /// Sheet preview for Studio's range selector (024's ExternalExcelActivityHelper implements it).
    /// </summary>
    public interface IExcelActivityHelper
    {
        List<string> GetSheetNames(string pathToWorkbook);

        ExcelSheetSize GetSheetSize(string pathToWorkbook, string sheetName);

        ExcelWorkbookCellsModel GetSheetCells(string pathToWorkbook, string sheetName);
    }

    public class ExcelSheetSize
    {
        public int Rows { get; set; }
        public int Columns { get; set; }
    }

    public class ExcelWorkbookCellsModel
    {
        public ExcelCellModel[,] Cells { get; set; }
        public bool[,] MergedCells { get; set; }
    }

    /// <summary>
    /// One preview cell in pixels; Border* carry the sheet's border style numbers.
    /// </summary>
    public class ExcelCellModel
    {
        public int ColumnIndex { get; set; }
        public int RowIndex { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public string Text { get; set; }
        public int FontSize { get; set; }
        public short BorderLeft { get; set; }
        public short BorderTop { get; set; }
        public short BorderRight { get; set; }
        public short BorderBottom { get; set; }
        public int Order { get; set; }
        public ExcelCellThickness ExcelCellThickness { get; set; }
    }

    /// <summary>
    /// Outline widths of a cell; IsDefault means the preview's own grid line is used.
    /// </summary>
    public class ExcelCellThickness
    {
        public bool IsDefault { get; set; } = true;
        public int Top { get; set; }
        public int Left { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }
    }
}
