/*
 * Carries which column changed, how, and for some actions the previous value. DataTableWriter
 * reads the OldValue of a NameChanged event as the old column name.
 */
using UI.Controls.TableEditor.Core.Models;

namespace UI.Controls.TableEditor.Core
{
    internal sealed class TableColumnChangedEventArgs
    {
        internal TableColumnChangedEventArgs(TableColumnAction action, ColumnModel columnModel, object? oldValue = null)
        {
            Action = action;
            ColumnModel = columnModel;
            OldValue = oldValue;
        }

        internal TableColumnAction Action { get; private set; }

        internal ColumnModel ColumnModel { get; private set; }

        internal object? OldValue { get; private set; }
    }
}
