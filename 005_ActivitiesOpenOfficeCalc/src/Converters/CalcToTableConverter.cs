/*
 * Lays a set of spreadsheet cells out as a DataTable of strings. Its columns and rows span from
 * the smallest to the largest column and row index among the cells, and each cell is placed
 * relative to those minimums.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Activities.OpenOffice.Calc.Builder.Types;
using Activities.OpenOffice.Calc.Properties;

namespace Activities.OpenOffice.Calc.Converters
{
    public class CalcToTableConverter
    {
        public static DataTable ConvertCalcListToDataTable(IEnumerable<CalcCell> calcCells)
        {
            if (calcCells == null)
            {
                throw new ArgumentException(null, "calcCells");
            }

            var dataTable = new DataTable();
            // Max and Min over nullable indexes return null for an empty sequence, so an empty
            // cell list is rejected here with the range-not-found message.
            int? maxColumnIndex = calcCells.Max(x => x.ColumnIndex);
            int? minColumnIndex = calcCells.Min(x => x.ColumnIndex);
            if (!maxColumnIndex.HasValue)
            {
                throw new ArgumentException(Resources.RangeNotFound_Exception, "calcCells");
            }

            if (!minColumnIndex.HasValue)
            {
                throw new ArgumentException(Resources.RangeNotFound_Exception, "calcCells");
            }

            // Columns are named by their sheet index, so cells in columns 3 to 5 give Column3,
            // Column4 and Column5.
            for (int i = minColumnIndex.Value; i <= maxColumnIndex; i++)
            {
                dataTable.Columns.Add("Column" + i, typeof(string));
            }
            int? maxRowIndex = calcCells.Max(x => x.RowIndex);
            int? minRowIndex = calcCells.Min(x => x.RowIndex);
            if (!maxRowIndex.HasValue)
            {
                throw new ArgumentNullException(Resources.RangeNotFound_Exception);
            }
            if (!minRowIndex.HasValue)
            {
                throw new ArgumentNullException(Resources.RangeNotFound_Exception);
            }

            // Each row index in the range gets a DataRow even when no cell has that index, and
            // each pass re-scans the whole cell sequence.
            for (int i = minRowIndex.Value; i <= maxRowIndex; i++)
            {

                var rowData = dataTable.NewRow();
                // Values are placed by their ColumnIndex, so an empty cell leaves its column empty.
                foreach (var calcCell in calcCells.Where(x => x.RowIndex == i).OrderBy(x => x.ColumnIndex))
                {
                    // Offsetting by the minimum maps sheet column 4 to table column 1 when the
                    // range starts at column 3.
                    rowData[calcCell.ColumnIndex!.Value - minColumnIndex.Value] = calcCell.StringValue;
                }
                dataTable.Rows.Add(rowData);
            }

            return dataTable;
        }
    }
}
