using System;
using System.Data;

namespace Activities.OpenOffice.Calc.Builder
{
    /// <summary>
    /// Abstract query builder to describe contract.
    /// </summary>
    public abstract class QueryBuilder
    {
        /// <summary>
        /// Gets XML document to specified file path.
        /// </summary>
        /// <param name="filePath">File path.</param>
        public abstract void GetXDocument(string filePath);

        /// <summary>
        /// Get sheet by name action.
        /// </summary>
        /// <param name="sheetName">Sheet name.</param>
        /// <returns>Dataset with sheet.</returns>
        public abstract DataSet GetSheetByName(string sheetName);

        /// <summary>
        /// Range getter.
        /// </summary>
        /// <param name="range">Range returner.</param>
        /// <returns>DataTable.</returns>
        public abstract DataTable GetRange(string range);

        /// <summary>
        /// Get all sheets in calculation sheet.
        /// </summary>
        /// <returns>Dataset.</returns>
        public abstract DataSet GetAllSheets();

        /// <summary>
        /// Get cell string value.
        /// </summary>
        /// <param name="row">Row number.</param>
        /// <param name="col">Column number.</param>
        /// <returns>String value of cell.</returns>
        public abstract string GetCellByNumbers(int row, int col);

        /// <summary>
        /// Get cell string value.
        /// </summary>
        /// <param name="cellName">Cell occurance.</param>
        /// <returns>String value of cell.</returns>
        public abstract string? GetCellByName(string cellName);
    }
}
