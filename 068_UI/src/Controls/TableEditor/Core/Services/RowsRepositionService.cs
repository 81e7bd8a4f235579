/*
 * Reorders rows during a drag. It checks the dragged row against the others, nearest index first,
 * and at the first row whose position contradicts the index order it swaps the two indices,
 * re-sorts the rows and stops. A call therefore makes at most one swap.
 */
using System;
using System.Linq;
using UI.Controls.TableEditor.Core.Models;

namespace UI.Controls.TableEditor.Core.Services;

internal sealed class RowsRepositionService
{
    internal void ReorderRows(TableModel tableModel, out bool isOrderChanged)
    {
        var rows = tableModel.Rows;

        isOrderChanged = false;

        var draggableRow = rows.FirstOrDefault(row => row.IsDragging);

        if (draggableRow == null)
        {
            return;
        }

        // OrderBy is stable, so rows at equal index distance keep their list order.
        var rowsByDistance = rows.OrderBy(row => Math.Abs(row.Index - draggableRow.Index)).ToList();

        for (var index = 0; index < rowsByDistance.Count; index++)
        {
            var row = rowsByDistance[index];
            if (row == draggableRow || row.IsEmpty)
            {
                continue;
            }

            // A row keeps its place if it lies fully after the dragged row in both index and
            // position, or fully before it. For example, if the dragged row has index 2 and
            // MiddlePointY 95, and row 3 has MiddlePointY 90, both tests fail, so the rows swap
            // indices to 3 and 2.
            if (!(draggableRow.MiddlePointY < row.MiddlePointY && draggableRow.Index < row.Index && draggableRow.YOffset < row.YOffset ||
                draggableRow.MiddlePointY > row.MiddlePointY && draggableRow.Index > row.Index && draggableRow.BottomSideY > row.BottomSideY))
            {
                isOrderChanged = true;
                SwapIndices(draggableRow, row);
                tableModel.ColumnsRowsService.SortRows();
                return;
            }
        }
    }

    private void SwapIndices(RowModel draggableRow, RowModel rowToSwipe)
    {
        var tempIndex = draggableRow.Index;
        draggableRow.Index = rowToSwipe.Index;
        rowToSwipe.Index = tempIndex;
    }
}
