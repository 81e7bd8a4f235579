using System;

namespace Activities.Office.InteropExcel.Enums
{
    /// <summary> AddDeleteRow's options. </summary>
    public enum ModeAddDeleteRow
    {
        Add,
        Delete
    }

    /// <summary> DeleteColumn's options: by number, by letter, by a value in the column. </summary>
    public enum ModeDeleteColumn
    {
        Number,
        Letter,
        Value
    }

    /// <summary> CopySheet's options: within the workbook, or into another workbook file. </summary>
    public enum CopySheetType
    {
        OneSheet,
        SomeExcelFile
    }

    /// <summary> What users may still do on a protected sheet (Worksheet.Protect's Allow* switches). </summary>
    [Flags]
    public enum SheetProtectionOptionsEnum
    {
        None = 0,
        AllowFormattingCells = 1,
        AllowFormattingColumns = 2,
        AllowFormattingRows = 4,
        AllowInsertingColumns = 8,
        AllowInsertingRows = 16,
        AllowInsertingHyperlinks = 32,
        AllowDeletingColumns = 64,
        AllowDeletingRows = 128,
        AllowSorting = 256,
        AllowFiltering = 512,
        AllowUsingPivotTables = 1024
    }

    /// <summary> CreatePivot's summary function; the numbers are Excel's XlConsolidationFunction values. </summary>
    public enum XlConsolidationFunctionType
    {
        xlSum = -4157,
        xlCount = -4112,
        xlAverage = -4106,
        xlMax = -4136,
        xlMin = -4139
    }
}

namespace Activities.Office.InteropExcel
{
    /// <summary> SetNameToRange's options. </summary>
    public enum SetNameToRangeOptions
    {
        All,
        Workbook
    }

    /// <summary> ExcelInteropSaveAs's formats; the numbers are Excel's XlFileFormat values (pdf is exported instead). </summary>
    public enum ExcelInteropSaveFormat
    {
        pdf = 0,
        xlsx = 51,
        xlsm = 52
    }
}
