/*
 * Builds and edits the column, row and cell models inside one TableModel, and lists each cell in
 * both its row and its column. Columns and rows carry a zero-based Index and a link to the
 * previous item; SortColumns and SortRows renumber these after a removal. Each add or remove
 * raises the matching TableModel event after the collections are updated, and DataTableWriter
 * mirrors those events into the DataTable. A blank row is kept at the end: when a cell of that row
 * gets a value, the row turns non-empty and a new blank row is appended.
 */
using System;
using System.Data;
using System.Linq;
using UI.Controls.TableEditor.Core.Models;
using UI.LocalizationUI;

namespace UI.Controls.TableEditor.Core.Services
{
    internal sealed class ColumnsRowsService
    {
        private readonly TableModel _tableModel;
        private static readonly int StartColumnsCount = 2;
        internal static readonly int DefaultColumnWidth = 150;
        private static readonly int DefaultRowHeight = 50;
        private readonly Type _defaultColumnType = typeof(string);

        internal ColumnsRowsService(TableModel tableModel)
        {
            _tableModel = tableModel;
            _tableModel.CellValueChanged += TableModel_CellValueChanged;
        }

        /// <summary>
        /// Resets the model to StartColumnsCount (2) string columns with generated names. Rows that
        /// are still present get a cell in each new column.
        /// </summary>
        internal void InitColumns()
        {
            RemoveAllColumns();

            for (var i = 0; i < StartColumnsCount; i++)
            {
                AddColumn();
            }
        }

        internal void InitRows()
        {
            RemoveAllRows();
            AddRow(isEmpty: true);
        }

        /// <summary>
        /// Columns are created first so that every row added afterwards receives one cell per
        /// column, in the DataTable's column order. Item i of a DataRow then goes to cell i.
        /// </summary>
        internal void InitFromDataTable(DataTable dataTable)
        {
            RemoveAllColumns();
            RemoveAllRows();

            foreach (DataColumn dataColumn in dataTable.Columns)
            {
                if (dataColumn != null)
                {
                    AddColumn(dataColumn.ColumnName, dataColumn.DataType);
                }
            }

            foreach (DataRow dataRow in dataTable.Rows)
            {
                if (dataRow != null)
                {
                    // Filled rows are created non-empty, so TableModel_CellValueChanged returns
                    // early for their values instead of appending blank rows.
                    var rowModel = AddRow(isEmpty: false);

                    for (var i = 0; i < dataRow.ItemArray.Length; i++)
                    {
                        var elementFromRow = dataRow.ItemArray[i];
                        rowModel.Cells[i].Value = elementFromRow;
                    }
                }
            }

            // Ends with one blank row for new input, as InitRows does.
            AddRow(isEmpty: true);
        }

        internal void AddColumn(string? columnName = null, Type? columnType = null)
        {
            // The new column takes an Index equal to the current count. With 3 columns, for
            // example, it gets Index 3 and links to the column with Index 2.
            var column = new ColumnModel(_tableModel, _tableModel.Columns.Count, DefaultColumnWidth)
            {
                Name = columnName ?? GetNewColumnName(),
                SelectedType = columnType ?? _defaultColumnType,
                PreviousColumn = _tableModel.Columns.FirstOrDefault(c => c.Index == _tableModel.Columns.Count - 1)
            };

            // Each existing row gets a cell for the new column, and the same cell object goes into
            // both the row's list and the column's list.
            foreach (var row in _tableModel.Rows)
            {
                var cell = new CellModel(_tableModel, column, row);
                row.Cells.Add(cell);
                column.Cells.Add(cell);
            }

            // The event is raised only after the column is in the list, so handlers see it in
            // place.
            _tableModel.Columns.Add(column);
            _tableModel.RaiseColumnChanged(new TableColumnChangedEventArgs(TableColumnAction.Added, column));
        }

        private RowModel AddRow(bool isEmpty)
        {
            var row = new RowModel(_tableModel)
            {
                Index = _tableModel.Rows.Count,
                Height = DefaultRowHeight,
                IsEmpty = isEmpty,
                PreviousRow = _tableModel.Rows.FirstOrDefault(r => r.Index == _tableModel.Rows.Count - 1)
            };

            foreach (var column in _tableModel.Columns)
            {
                var cell = new CellModel(_tableModel, column, row);
                column.Cells.Add(cell);
                row.Cells.Add(cell);
            }

            _tableModel.Rows.Add(row);
            _tableModel.RaiseRowChanged(new TableRowChangedEventArgs(TableRowAction.Added, row));

            return row;
        }

        internal void RemoveColumn(ColumnModel columnToRemove)
        {
            _tableModel.Columns.Remove(columnToRemove);
            // Renumbering right after the removal closes the gap: indices 0, 1, 2 become 0, 1
            // after removing 1. The removed column is no longer in the list, so it keeps its old
            // Index.
            SortColumns();

            foreach (var row in _tableModel.Rows)
            {
                row.Cells.RemoveAll(cell => cell.ColumnModel == columnToRemove);
            }

            // When the last column is gone, only blank rows are kept.
            if (_tableModel.Columns.Count == 0)
            {
                RemoveAllNotEmptyRows();
            }

            _tableModel.RaiseColumnChanged(new TableColumnChangedEventArgs(TableColumnAction.Removed, columnToRemove));
        }

        internal void RemoveRow(RowModel rowToRemove)
        {
            _tableModel.Rows.Remove(rowToRemove);
            // The removed row keeps its former Index because SortRows no longer sees it.
            // DataTableWriter uses that old Index to find the DataRow to delete.
            SortRows();

            foreach (var column in _tableModel.Columns)
            {
                column.Cells.RemoveAll(cell => cell.RowModel == rowToRemove);
            }

            _tableModel.RaiseRowChanged(new TableRowChangedEventArgs(TableRowAction.Removed, rowToRemove));
        }

        private void RemoveAllColumns()
        {
            // The update i--, i++ leaves i at 0, so each pass removes the current first column
            // until the list is empty.
            for (var i = 0; i < _tableModel.Columns.Count; i--, i++)
            {
                var column = _tableModel.Columns[i];
                RemoveColumn(column);
            }
        }

        private void RemoveAllRows()
        {
            // Same scheme as RemoveAllColumns: each pass removes the current first row.
            for (var i = 0; i < _tableModel.Rows.Count; i--, i++)
            {
                var row = _tableModel.Rows[i];
                RemoveRow(row);
            }
        }

        private void RemoveAllNotEmptyRows()
        {
            for (var i = 0; i < _tableModel.Rows.Count; i++)
            {
                var row = _tableModel.Rows[i];
                if (!row.IsEmpty)
                {
                    RemoveRow(row);
                    // Steps back because the removal shifted the next row into slot i.
                    i--;
                }
            }
        }

        /// <summary>
        /// Sorts by ColumnModel's own ordering, then rewrites Index as 0..n-1 and relinks
        /// PreviousColumn; the first column gets null.
        /// </summary>
        internal void SortColumns()
        {
            _tableModel.Columns.Sort();
            for (var i = 0; i < _tableModel.Columns.Count; i++)
            {
                _tableModel.Columns[i].Index = i;
                _tableModel.Columns[i].PreviousColumn = i > 0 ? _tableModel.Columns[i - 1] : null;
            }
        }

        internal void SortRows()
        {
            _tableModel.Rows.Sort();
            for (var i = 0; i < _tableModel.Rows.Count; i++)
            {
                _tableModel.Rows[i].Index = i;
                _tableModel.Rows[i].PreviousRow = i > 0 ? _tableModel.Rows[i - 1] : null;
            }
        }

        private string GetNewColumnName()
        {
            string newColumnName;
            // Starts one past the column count and counts up until the name is unused. With two
            // columns and the number 3 already taken, for example, the name gets the number 4.
            var columnIndex = _tableModel.Columns.Count;
            do
            {
                columnIndex++;
                newColumnName = $"{UIElements.Column} {columnIndex}";
            } while (_tableModel.Columns.Any(c => c.Name == newColumnName));

            return newColumnName;
        }

        private void TableModel_CellValueChanged(object sender, CellModel cellModel)
        {
            if (!cellModel.RowModel.IsEmpty)
            {
                return;
            }

            // Marking the row non-empty before AddRow stops further edits of the same row from
            // adding more rows.
            cellModel.RowModel.IsEmpty = false;
            AddRow(isEmpty: true);
        }
    }
}
