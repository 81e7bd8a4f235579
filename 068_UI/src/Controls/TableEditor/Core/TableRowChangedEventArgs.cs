/*
 * Carries which row changed and how, for handlers of TableModel row events such as DataTableWriter
 * and TableEditor.
 */
using UI.Controls.TableEditor.Core.Models;

namespace UI.Controls.TableEditor.Core
{
    internal sealed class TableRowChangedEventArgs
    {
        internal TableRowChangedEventArgs(TableRowAction action, RowModel rowModel)
        {
            Action = action;
            RowModel = rowModel;
        }

        internal TableRowAction Action { get; private set; }

        internal RowModel RowModel { get; private set; }
    }
}
