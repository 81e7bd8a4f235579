/*
 * Central hub of the editor. It owns the column and row lists and the services that act on them,
 * and relays changes from column, row and cell models as events. Column and row models call the
 * Raise methods from their change callbacks. Drag actions also run the matching reposition service
 * and raise an order-changed event when indices were swapped. The DataTable writer only receives
 * changes between EnableDataTableWriter and DisableDataTableWriter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using UI.Controls.TableEditor.Core.Services;

namespace UI.Controls.TableEditor.Core.Models;

internal sealed class TableModel
{
    private readonly ColumnsRowsService _columnsRowsService;
    private readonly List<ColumnModel> _columns;
    private readonly List<RowModel> _rows;
    private readonly ColumnsRepositionService _columnsRepositionService;
    private readonly RowsRepositionService _rowsRepositionService;
    private readonly DataTableWriter _dataTableWriter;

    internal TableModel()
    {
        _columnsRowsService = new ColumnsRowsService(this);
        _columns = new List<ColumnModel>();
        _rows = new List<RowModel>();
        _columnsRepositionService = new ColumnsRepositionService();
        _rowsRepositionService = new RowsRepositionService();
        _dataTableWriter = new DataTableWriter(this);
    }

    internal event EventHandler<TableRowChangedEventArgs> RowChanged;
    internal event EventHandler<TableColumnChangedEventArgs> ColumnChanged;
    internal event EventHandler ColumnsOrderChanged;
    internal event EventHandler RowsOrderChanged;
    internal event EventHandler<CellModel> CellValueChanged;
    internal event EventHandler<string> NotificationOccurred;

    internal ColumnsRowsService ColumnsRowsService => _columnsRowsService;

    internal List<ColumnModel> Columns => _columns;

    internal List<RowModel> Rows => _rows;

    internal DataTable Source { get; set; }

    /// <summary>
    /// Listeners get the row event first. Only then may a Drag action swap indices and raise
    /// RowsOrderChanged.
    /// </summary>
    internal void RaiseRowChanged(TableRowChangedEventArgs eventArgs)
    {
        RowChanged?.Invoke(this, eventArgs);

        if (eventArgs.Action == TableRowAction.Drag)
        {
            _rowsRepositionService.ReorderRows(this, out var isOrderChanged);
            if (isOrderChanged)
            {
                RaiseRowsOrderChanged();
            }
        }
    }

    /// <summary>
    /// Same flow as for rows: listeners get the column event first, and a Drag action may then
    /// reorder columns and raise ColumnsOrderChanged.
    /// </summary>
    internal void RaiseColumnChanged(TableColumnChangedEventArgs eventArgs)
    {
        ColumnChanged?.Invoke(this, eventArgs);

        if (eventArgs.Action == TableColumnAction.Drag)
        {
            _columnsRepositionService.ReorderColumns(this, out var isOrderChanged);
            if (isOrderChanged)
            {
                RaiseColumnsOrderChanged();
            }
        }
    }

    internal void RaiseCellValueChanged(CellModel cell) => CellValueChanged?.Invoke(this, cell);

    internal void RaiseNotificationOccurred(string message) => NotificationOccurred?.Invoke(this, message);

    /// <summary>
    /// Enable and Disable subscribe and unsubscribe the writer, so calls should be paired to avoid
    /// duplicate or missing writes.
    /// </summary>
    internal void EnableDataTableWriter() => _dataTableWriter.SubscribeToTableModelChanges();

    internal void DisableDataTableWriter() => _dataTableWriter.UnsubscribeFromTableModelChanges();

    private void RaiseColumnsOrderChanged() => ColumnsOrderChanged?.Invoke(this, EventArgs.Empty);

    private void RaiseRowsOrderChanged() => RowsOrderChanged?.Invoke(this, EventArgs.Empty);
}
