using System.Xml.Linq;
using Activities.OpenOffice.Calc.Builder.Executors.Methods;

namespace Activities.OpenOffice.Calc.Builder.Extensions;

/// <summary>
/// XML document extension to change elements.
/// </summary>
public static class XDocumentExtension
{
    /// <summary>
    /// Gets cell from specified document.
    /// </summary>
    /// <param name="documentToChange">Document to change.</param>
    /// <param name="cellRowNumber">Cell row number.</param>
    /// <param name="cellColumnNumber">Cell column number.</param>
    /// <param name="sheetName">Sheet name.</param>
    /// <returns>Cell element.</returns>
    public static XElement GetCell(this XDocument documentToChange, int cellRowNumber, int cellColumnNumber, string? sheetName)
    {
        // Indexes are 0-based positions among the sheet's and row's child elements, so repeated
        // rows or cells must already be expanded or the index points to the wrong cell.
        return
            documentToChange.GetSheet(sheetName) //Table
            .GetElements()[cellRowNumber] //Row
            .GetElements()[cellColumnNumber]; //Column
    }

    /// <summary>
    /// Gets row from specified document.
    /// </summary>
    /// <param name="documentToChange">Document to change.</param>
    /// <param name="rowNumber">Row number.</param>
    /// <param name="sheetName">Sheet name.</param>
    /// <returns>Row element.</returns>
    public static XElement GetRow(this XDocument documentToChange, int rowNumber, string? sheetName)
    {
        return
            documentToChange.GetSheet(sheetName) //Table
            .GetElements()[rowNumber]; //Row
    }

    /// <summary>
    /// Adds new rows and columns to document if they don't exist.
    /// </summary>
    /// <param name="documentToChange">Document to change.</param>
    /// <param name="rangeRowsCount">Number of rows.</param>
    /// <param name="rangeColumnCount">Number of columns.</param>
    /// <param name="sheetName">Sheet name to search.</param>
    public static void CreateAdditionalRowsAndCells(this XDocument documentToChange, int rangeRowsCount, int rangeColumnCount, string? sheetName)
    {
        XElement sheet = documentToChange.GetSheet(sheetName);

        // The counts are 1-based upper bounds, so the loop covers indexes 0 up to count minus 1.
        for (int row = 0; row < rangeRowsCount; row++)
        {
            if (!documentToChange.RowExists(row, sheetName))
            {
                sheet.AddNewRow();
            }
            else
            {
                var currentRow = documentToChange.GetRow(row, sheetName);
                // Repeated rows are expanded only up to the needed row count; the rest stay one
                // repeated row, so they keep their values and the sheet its height.
                ExpandRepeats(currentRow, rangeRowsCount - row, () => sheet.AddNewRow(currentRow));
            }

            for (int col = 0; col < rangeColumnCount; col++)
            {
                if (!documentToChange.CellExists(row, col, sheetName))
                {
                    row.AddNewCell(sheet);
                }
                else
                {
                    var currentCell = documentToChange.GetCell(row, col, sheetName);
                    // Repeated cells are expanded only up to the needed column count; the rest
                    // stay one repeated cell, so the row keeps its width.
                    ExpandRepeats(currentCell, rangeColumnCount - col, () => row.AddNewCell(sheet, currentCell));
                }
            }
        }
    }

    /// <summary>
    /// Splits a repeated row or cell into separate copies for the next needed indexes; the rest
    /// stay the element, repeated, and it is removed when none are left.
    /// </summary>
    /// <param name="addCopy">Adds one copy before the element, so indexing can reach each one.</param>
    private static void ExpandRepeats(XElement element, int needed, Action addCopy)
    {
        var repeats = element.GetRepeats();
        if (repeats <= 0)
        {
            return;
        }

        element.RemoveRepeatAttribute();
        var expanded = Math.Min(repeats, needed);
        for (int i = 0; i < expanded; i++)
        {
            addCopy();
        }

        if (expanded < repeats)
        {
            element.SetRepeats(repeats - expanded);
        }
        else
        {
            element.Remove();
        }
    }
}
