using System;
using System.Linq;
using UI.Controls.TableEditor.Core.Models;

namespace UI.Controls.TableEditor.Core.Services
{
    internal sealed class ColumnsRepositionService
    {
        /// <summary>
        /// <para>We determine the intersection of the middle of the draggable column with the middle of the others columns.</para>
        /// <para>There we take into account the loss of significant pixels of the column width, which are determined by the difference of the mouse.X position and the column.XOffset.</para>
        /// <para>In order to avoid infinite translation when moving the column cursor, we take into account only those columns whose indices are positioned after the intersection.</para>
        /// </summary>
        internal void ReorderColumns(TableModel tableModel, out bool isOrderChanged)
        {
            var columns = tableModel.Columns;
            isOrderChanged = false;

            // Only the first column marked as dragging is considered.
            var draggableColumn = columns.FirstOrDefault(c => c.IsDragging);
            if (draggableColumn == null)
            {
                return;
            }

            var columnsByDistance = columns.OrderBy(column => Math.Abs(column.Index - draggableColumn.Index)).ToList();

            for (var i = 0; i < columnsByDistance.Count; i++)
            {
                var currentColumn = columnsByDistance[i];
                if (currentColumn == draggableColumn)
                {
                    continue;
                }
                // A column is swapped when the dragged one is not cleanly on its own side of it;
                // the index terms restrict this to columns it has crossed, preventing
                // back-and-forth swapping.
                if (!(draggableColumn.MiddlePointX > currentColumn.MiddlePointX &&
                      draggableColumn.Index > currentColumn.Index &&
                      draggableColumn.XOffset > currentColumn.XOffset) &&
                    !(draggableColumn.MiddlePointX < currentColumn.MiddlePointX &&
                      draggableColumn.Index < currentColumn.Index &&
                      draggableColumn.RightSideX < currentColumn.RightSideX))
                {
                    isOrderChanged = true;
                    SwapIndices(draggableColumn, currentColumn);
                    // Re-sorting renumbers indices and relinks PreviousColumn after the swap.
                    tableModel.ColumnsRowsService.SortColumns();
                    return;
                }
            }
        }

        private void SwapIndices(ColumnModel draggableColumn, ColumnModel columnToSwipe) => (draggableColumn.Index, columnToSwipe.Index) = (columnToSwipe.Index, draggableColumn.Index);
    }
}
