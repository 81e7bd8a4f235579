/*
 * Searches the used area of a sheet for DemandValue and returns the A1-style references of
 * matching cells in Result. CellTypeSwitcher turns each cell into text, which is compared by
 * equality or by substring depending on IsFullCompliance. Rows are visited one after another, and
 * the cells of each row are checked in parallel. Matches are gathered in a ConcurrentBag and
 * copied to Result at the end, so their order is not sheet order.
 */
using Activities.Office.Excel.Helpers;
using Activities.Office.Excel.Properties;
using VALVINOR.Core.Attributes;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Activities.Office.Excel;

[LocalizableScreenName(screenNameKey: nameof(Resources.FindCellsByString_ScreenName), resourceType: typeof(Resources))]
[LocalizableRepresentation(representationKey: nameof(Resources.FindCellsByString_Representation), resourceType: typeof(Resources))]
[LocalizableDescription(descriptionKey: nameof(Resources.FindCellsByString_Description), resourceType: typeof(Resources))]
[PathIndex(new int[] { 60, 20, 20 })]
public class FindCellsByString : ExcelActivityWithListBase
{
    [LocalizableScreenName(screenNameKey: nameof(Resources.FindCellsByString_DemandValue_ScreenName), resourceType: typeof(Resources))]
    [LocalizableDescription(descriptionKey: nameof(Resources.FindCellsByString_DemandValue_Description), resourceType: typeof(Resources))]
    [IsRequired(true)]
    public string DemandValue { get; set; }

    [LocalizableScreenName(screenNameKey: nameof(Resources.FindCellsByString_IsFullCompliance_ScreenName), resourceType: typeof(Resources))]
    [LocalizableDescription(descriptionKey: nameof(Resources.FindCellsByString_IsFullCompliance_Description), resourceType: typeof(Resources))]
    [IsRequired(true)]
    public bool IsFullCompliance { get; set; } = true;

    [LocalizableScreenName(screenNameKey: nameof(Resources.FindCellsByString_Result_ScreenName), resourceType: typeof(Resources))]
    [LocalizableDescription(descriptionKey: nameof(Resources.FindCellsByString_Result_Description), resourceType: typeof(Resources))]
    [IsOut(true)]
    public List<string> Result { get; set; }

    public override void Execute(int? optionID)
    {
        var concurrentResult = new ConcurrentBag<string>();
        // Result is replaced on every run, so matches from an earlier run never carry over.
        Result = new List<string>();

        var book = FileName.GetNpoiWorkbook();

        // An empty SheetName selects sheet index 0; otherwise the index is looked up by name.
        var sheet = string.IsNullOrEmpty(SheetName) ? book.GetSheetAt(0) : book.GetSheetAt(book.GetSheetIndex(SheetName));

        // The bounds run from FirstRowNum to ExcelHelper.LastRowIndex and between the sheet's min
        // and max column numbers.
        CellRangeAddress fullSheetDimensions = new CellRangeAddress(sheet.FirstRowNum, ExcelHelper.LastRowIndex(sheet), sheet.GetMinColumnNumber(), sheet.GetMaxColumnNumber());

        if (fullSheetDimensions.IsFullColumnRange)
        {
            fullSheetDimensions.FirstRow = sheet.FirstRowNum;
            fullSheetDimensions.LastRow = ExcelHelper.LastRowIndex(sheet);
        }

        // Only the ConcurrentBag is written from the parallel workers; Result is not touched until
        // every row is done.
        if (IsFullCompliance)
            for (int indexRow = fullSheetDimensions.FirstRow; indexRow <= fullSheetDimensions.LastRow; indexRow++)
            {     // here we got every row inside our sheet;
                Parallel.ForEach(sheet.ReadCellsByRange(fullSheetDimensions, indexRow), (cell) =>
                {
                    // An exception from any cell ends that row's loop and leaves Parallel.ForEach
                    // wrapped in an AggregateException.
                    try
                    {
                        // The comparison is exact and case-sensitive. A numeric 5 becomes "5" and
                        // matches "5", but 2.5 follows the current culture and may become "2,5".
                        if (CellTypeSwitcher(cell) == DemandValue)
                        {
                            CellReference reference = new(cell);
                            // Without sheet name or dollar signs, row index 0 and column 1 give
                            // "B1".
                            concurrentResult.Add(reference.FormatAsString());
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                });
            }
        else
            for (int indexRow = fullSheetDimensions.FirstRow; indexRow <= fullSheetDimensions.LastRow; indexRow++)
            {     // here we got every row inside our sheet;
                Parallel.ForEach(sheet.ReadCellsByRange(fullSheetDimensions, indexRow), (cell) =>
                {
                    try
                    {
                        // Contains is ordinal and case-sensitive: "ab" matches "cab" but not
                        // "CAB", and an empty DemandValue matches every non-null text.
                        if (CellTypeSwitcher(cell).Contains(DemandValue))
                        {
                            CellReference reference = new(cell);
                            concurrentResult.Add(reference.FormatAsString());
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                });
            }
        // Bag enumeration order is not defined, so callers should not rely on Result being
        // row-major.
        Result.AddRange(concurrentResult);
    }
    // Formula cells yield the formula text, not its result, e.g. SUM(A1:A3). Booleans yield "True"
    // or "False". Strings and all other types go through RichStringCellValue, which can give null.
    static string CellTypeSwitcher(ICell cell)
    {
        return cell.CellType switch
        {
            CellType.Numeric => cell.NumericCellValue.ToString(),
            CellType.Boolean => cell.BooleanCellValue.ToString(),
            CellType.Error => cell.ErrorCellValue.ToString(),
            CellType.Formula => cell.CellFormula.ToString(),
            _ => cell.RichStringCellValue?.ToString()
        };
    }
}
