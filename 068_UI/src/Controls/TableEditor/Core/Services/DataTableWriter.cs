/*
 * Mirrors TableModel changes into the DataTable held in TableModel.Source while subscribed, so
 * that table follows edits made in the editor. Column and row events are translated one by one:
 * adds, removes, renames, type changes, and moves finished by dragging. For a move, the start
 * index is remembered on DragStarted and applied on DragEnded. Cell edits are written by row and
 * column Index, so the model's indices must match the DataTable's row and column positions. Each
 * handler returns at once while Source is null.
 */
using System;
using System.Data;
using System.Linq;
using UI.Controls.TableEditor.Core.Models;

namespace UI.Controls.TableEditor.Core.Services
{
    internal sealed class DataTableWriter
    {
        /// <summary>
        /// Holds the Index recorded at DragStarted. At DragEnded it is compared with the column's
        /// current Index to decide whether, and from where, to move the DataTable column.
        /// </summary>
        private int _currentDraggingColumnStartIndex = 0;
        private int _currentDraggingRowStartIndex = 0;
        private readonly TableModel _tableModel;

        internal DataTableWriter(TableModel tableModel)
        {
            _tableModel = tableModel;
        }

        private DataTable TargetSource => _tableModel.Source;

        /// <summary>
        /// Subscribes on any changes made directly by the user or on code-behind.
        /// </summary>
        internal void SubscribeToTableModelChanges()
        {
            _tableModel.ColumnChanged += HandleTableModelColumnChanged;
            _tableModel.RowChanged += HandleTableModelRowChanged;
            _tableModel.CellValueChanged += HandleTableModelCellValueChanged;
        }

        internal void UnsubscribeFromTableModelChanges()
        {
            _tableModel.ColumnChanged -= HandleTableModelColumnChanged;
            _tableModel.RowChanged -= HandleTableModelRowChanged;
            _tableModel.CellValueChanged -= HandleTableModelCellValueChanged;
        }

        /// <summary>
        /// <para>Handles some column change in the TableModel.</para>
        /// <para>Duplicates it in the instance of the DataTable, which has been managed.</para>
        /// </summary>
        private void HandleTableModelColumnChanged(object sender, TableColumnChangedEventArgs e)
        {
            if (TargetSource == null)
            {
                return;
            }

            // Actions not listed, such as a drag in progress or resizing, need no change in the
            // DataTable.
            switch (e.Action)
            {
                case TableColumnAction.Added:
                    AddColumn(TargetSource, e.ColumnModel);
                    break;
                case TableColumnAction.Removed:
                    RemoveColumn(TargetSource, e.ColumnModel);
                    break;
                case TableColumnAction.NameChanged:
                    ChangeColumnName(TargetSource, e.ColumnModel, (string?)e.OldValue);
                    break;
                case TableColumnAction.TypeChanged:
                    ChangeColumnType(TargetSource, e.ColumnModel);
                    break;
                case TableColumnAction.DragStarted:
                    _currentDraggingColumnStartIndex = e.ColumnModel.Index;
                    break;
                case TableColumnAction.DragEnded:
                    SwapColumnIndexes(e.ColumnModel);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// The DataTable column is appended at the end, which matches the Index the model gives a
        /// new column.
        /// </summary>
        private void AddColumn(DataTable dataTable, ColumnModel columnModel) => dataTable.Columns.Add(columnModel.Name, columnModel.SelectedType);

        /// <summary>
        /// Columns are found by name, so model and DataTable names must stay equal;
        /// ChangeColumnName keeps them equal on a rename.
        /// </summary>
        private void RemoveColumn(DataTable dataTable, ColumnModel columnModel) => dataTable.Columns.Remove(columnModel.Name);

        private void ChangeColumnName(DataTable dataTable, ColumnModel columnModel, string? previousColumnName)
        {
            // OldValue of a NameChanged event carries the name still used in the DataTable;
            // without it there is nothing to look up.
            if (previousColumnName == null)
            {
                return;
            }

            var column = dataTable.Columns[previousColumnName];
            if (column != null)
            {
                column!.ColumnName = columnModel.Name;
            }
        }

        /// <summary>
        /// A DataColumn's DataType cannot be changed once it holds data, so the column is rebuilt.
        /// A temporary column of the new type is filled from the model's cells and the original is
        /// removed. The new column then takes the original name and is moved to the model's Index.
        /// </summary>
        private void ChangeColumnType(DataTable dataTable, ColumnModel columnModel)
        {
            var columnName = columnModel.Name;
            var columnType = columnModel.SelectedType;
            int columnIndex = columnModel.Index;

            if (!dataTable.Columns.Contains(columnName))
            {
                return;
            }

            var originalColumn = dataTable.Columns[columnName];
            if (originalColumn == null)
            {
                return;
            }

            // An unchanged type needs no rebuild.
            if (originalColumn!.DataType == columnType)
            {
                return;
            }

            DataColumn? newColumn = null;
            try
            {
                var tempColumnName = GetTempColumnName();
                newColumn = new DataColumn(tempColumnName, columnType);
                dataTable!.Columns.Add(newColumn);
                // Cells are sorted before being read by position, because the loop takes cell
                // rowIndex as the value for DataRow rowIndex.
                columnModel.Cells.Sort();
                for (var rowIndex = 0; rowIndex < dataTable.Rows.Count; rowIndex++)
                {
                    var value = columnModel.Cells[rowIndex].Value;
                    // Assigning to the typed column converts the value and throws if it cannot,
                    // which leads to the catch block. A null value is stored as DBNull.Value.
                    dataTable.Rows[rowIndex][tempColumnName] = value != null ? value : DBNull.Value;
                }

                // Removing the original first frees its name for the rename. SetOrdinal then puts
                // the column back at the model's position, for example at Index 1 of 3 instead of
                // last.
                dataTable.Columns.Remove(columnName);
                newColumn.ColumnName = columnName;

                newColumn!.SetOrdinal(columnIndex);
            }
            catch
            {
                // On a conversion failure the partly filled new column is discarded while the
                // original column and its values are kept.
                if (newColumn != null && newColumn.Table != null && originalColumn.Table != null)
                {
                    dataTable.Columns.Remove(newColumn);
                }

                // The exception still reaches the caller after the cleanup.
                throw;
            }
        }

        /// <summary>
        /// Uses the same scheme as the column naming in ColumnsRowsService, with the word temp:
        /// with 3 columns the first try is "temp 4". Only model column names are checked.
        /// </summary>
        private string GetTempColumnName()
        {
            string newColumnName;
            var name = "temp";
            int columnIndex = _tableModel.Columns.Count;
            do
            {
                columnIndex++;
                newColumnName = $"{name} {columnIndex}";
            } while (_tableModel.Columns.Any(c => c.Name == newColumnName));

            return newColumnName;
        }

        private void SwapColumnIndexes(ColumnModel columnModel)
        {
            if (TargetSource == null)
            {
                return;
            }

            // Equal indices mean the drag ended where it started. Otherwise the column at the
            // start position moves to its new Index, for example from 0 to 2, and each column in
            // between shifts one place left.
            if (_currentDraggingColumnStartIndex != columnModel.Index)
            {
                TargetSource.Columns[_currentDraggingColumnStartIndex]!.SetOrdinal(columnModel.Index);
            }
        }

        /// <summary>
        /// <para>Handles some row change in the TableModel.</para>
        /// <para>Duplicates it in the instance of the DataTable, which has been managed.</para>
        /// </summary>
        private void HandleTableModelRowChanged(object sender, TableRowChangedEventArgs e)
        {
            if (TargetSource == null)
            {
                return;
            }

            switch (e.Action)
            {
                case TableRowAction.Added:
                    AddRow(TargetSource);
                    break;
                case TableRowAction.Removed:
                    RemoveRow(TargetSource, e.RowModel);
                    break;
                case TableRowAction.DragStarted:
                    _currentDraggingRowStartIndex = e.RowModel.Index;
                    break;
                case TableRowAction.DragEnded:
                    SwapRowIndexes(e.RowModel);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Adds a blank DataRow so the DataTable's row count follows the model, including its
        /// trailing blank row.
        /// </summary>
        private void AddRow(DataTable dataTable) => dataTable.Rows.Add();

        /// <summary>
        /// Uses the removed row's former Index, which SortRows left unchanged.
        /// </summary>
        private void RemoveRow(DataTable dataTable, RowModel rowModel) => dataTable.Rows.Remove(dataTable!.Rows[rowModel.Index]);

        private void SwapRowIndexes(RowModel rowModel)
        {
            if (TargetSource == null)
            {
                return;
            }

            // DataRowCollection has no move operation. The values are therefore copied into a new
            // row before the original is removed, and the copy is inserted at the drop Index.
            if (_currentDraggingRowStartIndex != rowModel.Index)
            {
                var sourceRow = TargetSource.Rows[_currentDraggingRowStartIndex];
                var newRow = TargetSource.NewRow();
                newRow.ItemArray = sourceRow.ItemArray;
                TargetSource.Rows.Remove(sourceRow);
                TargetSource.Rows.InsertAt(newRow, rowModel.Index);
            }
        }

        private void HandleTableModelCellValueChanged(object sender, CellModel e)
        {
            if (TargetSource == null)
            {
                return;
            }

            // Null becomes DBNull.Value, the DataTable's marker for no value.
            TargetSource!.Rows[e.RowModel.Index][e.ColumnModel.Index] = e.Value != null ? e.Value! : DBNull.Value;
        }
    }
}
