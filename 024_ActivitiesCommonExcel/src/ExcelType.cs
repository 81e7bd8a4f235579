/*
 * Selects the backend OpenWorkbook uses: a running Excel application over COM, or the NPOI library
 * working in memory.
 */
namespace Activities.CommonExcel
{
    public enum ExcelType
    {
        Interop,
        NPOI
    }
}
