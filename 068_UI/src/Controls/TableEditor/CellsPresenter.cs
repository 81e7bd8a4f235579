/*
 * Hosts one visual Cell per cell model of a TableModel and lays the cells out from the model's
 * column widths, row heights and offsets. SetTableModel builds every cell and then subscribes to
 * the model's row and column events. Their handlers add, remove, rebuild, restack or reposition
 * only the cells they affect. Each cell is recorded in both a column map and a row map, so either
 * kind of change can find its cells. Layout passes measure the table as the sum of all sizes and
 * reposition every mapped cell.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using UI.Controls.TableEditor.Cells;
using UI.Controls.TableEditor.Core;
using UI.Controls.TableEditor.Core.Models;

namespace UI.Controls.TableEditor
{
    /// <summary>
    /// Класс, рисующий ячейки таблицы
    /// </summary>
    internal sealed class CellsPresenter : Panel
    {
        //-------------Private Members----------------

        /// <summary>
        /// Модель таблицы, ячейки который отображаются
        /// </summary>
        private TableModel? _tableModel;

        /// <summary>
        /// Последнее действие со столбцами таблицы
        /// </summary>
        private TableColumnAction _lastTableColumnAction;

        /// <summary>
        /// Последнее действие со строками таблицы
        /// </summary>
        private TableRowAction _lastTableRowAction;

        /// <summary>
        /// Словарь ячеек, хранящихся в конкретном столбце
        /// </summary>
        private readonly Dictionary<ColumnModel, List<Cell>> _columnToCellsMap = new();

        /// <summary>
        /// Словарь ячеек, хранящихся в конкретной строке
        /// </summary>
        private readonly Dictionary<RowModel, List<Cell>> _rowToCellsMap = new();

        //--------------------------------------------

        //--------------Constructor-------------------
        public CellsPresenter()
        {
            //Задание устойчиво к порядку выполнения конструкторов
            //Сначала конструктор запускается CellPresenter-а, и
            //только потом конструктор контролла, в котором задана TableModel
        }
        //--------------------------------------------

        //-------------Protected methods--------------

        /// <summary>
        /// Задать размер таблицы
        /// </summary>
        /// <param name="availableSize">Размер окна, представляющего таблицу</param>
        /// <returns>Требуемый системой размер таблицы</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Children are measured with the full available size, but the desired size ignores
            // their results. It is the sum of all column widths by the sum of all row heights:
            // columns of 100 and 50 with three rows of 20 give 150 × 60. Without a model the panel
            // asks for 0 × 0.
            var result = new Size();

            foreach (UIElement child in Children)
            {
                child?.Measure(availableSize);
            }

            if (_tableModel != null)
            {
                result.Width = _tableModel.Columns.Sum(c => c.Width);
                result.Height = _tableModel.Rows.Sum(r => r.Height);
            }

            return result;
        }
        //--------------------------------------------

        //--------------Private methods---------------

        /// <summary>
        /// Переопределённый метод задания ячейки в определённом месте
        /// </summary>
        /// <param name="finalSize">Требуемый размер плитки</param>
        /// <returns>Фактический размер плитки</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Cells are placed by RepositionItems rather than from finalSize, and the panel
            // reports the whole finalSize it was given.
            RepositionItems();
            return finalSize;
        }

        private void RepositionItems()
        {
            // Walking the column map reaches every cell, because AddCell records each new cell
            // under its column.
            foreach (var column in _columnToCellsMap.Keys)
            {
                RepositionCellsInColumn(column);
            }
        }

        private void RepositionCellsInColumn(ColumnModel column)
        {
            // A column with no recorded cells is skipped.
            if (_columnToCellsMap.TryGetValue(column, out var value))
            {
                RepositionCells(value);
            }
        }

        private void RepositionCellsInRow(RowModel row)
        {
            // A row with no recorded cells is skipped.
            if (_rowToCellsMap.TryGetValue(row, out var value))
            {
                RepositionCells(value);
            }
        }

        private void RepositionCells(List<Cell> cells)
        {
            // The total row height marks the table's bottom edge and is used only for empty rows.
            // Without a model the panel's ActualHeight is used instead.
            var sumRowHeight = _tableModel != null ? _tableModel.Rows.Sum(r => r.Height) : ActualHeight;
            foreach (var cell in cells)
            {
                bool isAnimated = false;
                cell.Width = cell.CellModel.ColumnModel.Width;
                cell.Height = cell.CellModel.RowModel.Height;
                // Each cell is arranged at the panel origin with its column width and row height.
                // Its visible place is then set by RepositionBehavior.MoveTo from the column
                // XOffset and the chosen vertical offset.
                cell.Arrange(new Rect(new Point(0, 0),
                    new Size(cell.CellModel.ColumnModel.Width, cell.CellModel.RowModel.Height)));
                double newYOffset;
                if (!cell.CellModel.RowModel.IsEmpty)
                {
                    newYOffset = cell.CellModel.RowModel.YOffset;
                }
                else
                {
                    // An empty row is pinned to the bottom whatever its own YOffset: with rows of
                    // 30 and 30 and an empty row of 20, the sum is 80 and its cells go to y = 60.
                    newYOffset = sumRowHeight - cell.CellModel.RowModel.Height;
                    // Only this bottom placement is animated, and only while the latest row event
                    // was a removal; every other move is immediate.
                    if (_lastTableRowAction == TableRowAction.Removed)
                    {
                        isAnimated = true;
                    }
                }

                cell.RepositionBehavior.MoveTo(cell.CellModel.ColumnModel.XOffset, newYOffset, isAnimated);
            }
        }

        //--------------------------------------------

        //------------Internal methods----------------

        /// <summary>
        /// Задать модель таблицы
        /// </summary>
        /// <param name="table">Модель таблицы</param>
        internal void SetTableModel(TableModel table)
        {
            // The model must be stored before RefreshCells, which returns early while it is null.
            // Cells are built before the event handlers are attached.
            _tableModel = table;
            RefreshCells();
            _tableModel.RowChanged += Table_RowChanged;
            _tableModel.ColumnChanged += Table_ColumnChanged;
        }
        //--------------------------------------------

        //-------------Private methods----------------

        /// <summary>
        /// Перерисовать все ячейки для заданной таблицы
        /// </summary>
        private void RefreshCells()
        {
            if (_tableModel == null)
            {
                return;
            }

            // Children and both maps are emptied together so that no cell survives in one but not
            // the others. Rows are then rebuilt in order, which leaves each column list ordered by
            // row.
            Children.Clear();
            _columnToCellsMap.Clear();
            _rowToCellsMap.Clear();

            for (var i = 0; i < _tableModel.Rows.Count; i++)
            {
                AddCellsInRow(_tableModel.Rows[i]);
            }
        }

        /// <summary>
        /// Добавить ячейки в строке
        /// </summary>
        /// <param name="rowModel">Модель строки</param>
        private void AddCellsInRow(RowModel rowModel)
        {
            if (_tableModel == null)
            {
                return;
            }

            for (var col = 0; col < rowModel.Cells.Count; col++)
            {
                AddCell(rowModel.Cells[col]);
            }
        }

        /// <summary>
        /// Добавить ячейки в колонке
        /// </summary>
        /// <param name="columnModel">Модель колонки</param>
        private void AddCellsInColumn(ColumnModel columnModel)
        {
            if (_tableModel == null)
            {
                return;
            }

            // Used both for a new column and for rebuilding a column whose type changed; adds one
            // cell for each cell model in the column.
            for (int row = 0; row < columnModel.Cells.Count; row++)
            {
                AddCell(columnModel.Cells[row]);
            }
        }

        /// <summary>
        /// Добавить ячейку в контрол, отображающий ячейки
        /// </summary>
        /// <param name="cellModel">Модель ячейки</param>
        private void AddCell(CellModel cellModel)
        {
            if (_tableModel == null)
            {
                return;
            }

            // The cell joins Children first and is then listed under both its column and its row,
            // with a list created for the first cell of either. Removal and repositioning rely on
            // the two maps staying in step.
            var newCell = CellFactory.Create(cellModel);
            Children.Add(newCell);

            if (!_columnToCellsMap.TryGetValue(cellModel.ColumnModel, out var columnList))
            {
                columnList = new List<Cell>() { newCell };
                _columnToCellsMap.Add(cellModel.ColumnModel, columnList);
            }
            else
            {
                columnList.Add(newCell);
            }

            if (!_rowToCellsMap.TryGetValue(cellModel.RowModel, out var rowList))
            {
                rowList = new List<Cell>() { newCell };
                _rowToCellsMap.Add(cellModel.RowModel, rowList);
            }
            else
            {
                rowList.Add(newCell);
            }
        }

        /// <summary>
        /// Удалить ячейки в строке
        /// </summary>
        private void RemoveCellsInRow(RowModel row)
        {
            // The row's cells are detached from the panel and the row entry is dropped. The same
            // cells are then stripped from every column list. Column entries stay even when they
            // become empty, and repositioning an empty list does nothing.
            if (_rowToCellsMap.TryGetValue(row, out var cells))
            {
                foreach (var cell in cells)
                {
                    Children.Remove(cell);
                }
                _rowToCellsMap.Remove(row);
            }

            foreach (var column in _columnToCellsMap.Keys)
            {
                if (_columnToCellsMap.TryGetValue(column, out var colCells))
                {
                    colCells.RemoveAll(cell => cell.CellModel.RowModel == row);
                }
            }
        }

        /// <summary>
        /// Удалить ячейки в колонке
        /// </summary>
        private void RemoveCellsInColumn(ColumnModel column)
        {
            // Mirrors RemoveCellsInRow with the roles of rows and columns swapped.
            if (_columnToCellsMap.TryGetValue(column, out var cells))
            {
                foreach (var cell in cells)
                {
                    Children.Remove(cell);
                }
                _columnToCellsMap.Remove(column);
            }

            foreach (var row in _rowToCellsMap.Keys)
            {
                if (_rowToCellsMap.TryGetValue(row, out var rowCells))
                {
                    rowCells.RemoveAll(cell => cell.CellModel.ColumnModel == column);
                }
            }
        }

        /// <summary>
        /// Повысить z-index для передвигаемых ячеек
        /// </summary>
        private void BringToFrontDraggableCells()
        {
            // Every child is treated as a Cell. Cells of a dragged row or column get z-index 1 and
            // all others get 0, so dragged cells draw above their neighbours and earlier raises
            // are reset.
            foreach (Cell cell in Children)
            {
                if (cell != null)
                {
                    if (cell.CellModel.ColumnModel.IsDragging || cell.CellModel.RowModel.IsDragging)
                    {
                        SetZIndex(cell, 1);
                    }
                    else
                    {
                        SetZIndex(cell, 0);
                    }
                }
            }
        }
        //------------------------------------

        //------------Event handlers----------

        private void Table_RowChanged(object? sender, TableRowChangedEventArgs e)
        {
            // The action is stored before dispatch, so a RepositionCells reached in this same call
            // decides animation from this event.
            _lastTableRowAction = e.Action;
            switch (e.Action)
            {
                case TableRowAction.Added:
                    AddCellsInRow(e.RowModel);
                    break;
                case TableRowAction.Removed:
                    RemoveCellsInRow(e.RowModel);
                    break;
                // Offset and drag changes move only the cells of the affected row.
                case TableRowAction.YOffsetChanged:
                case TableRowAction.Drag:
                case TableRowAction.DragEnded:
                    RepositionCellsInRow(e.RowModel);
                    break;
                case TableRowAction.DragStarted:
                    BringToFrontDraggableCells();
                    break;
            }
        }

        private void Table_ColumnChanged(object? sender, TableColumnChangedEventArgs e)
        {
            _lastTableColumnAction = e.Action;
            switch (e.Action)
            {
                case TableColumnAction.Added:
                    AddCellsInColumn(e.ColumnModel);
                    break;
                case TableColumnAction.Removed:
                    RemoveCellsInColumn(e.ColumnModel);
                    break;
                // A type change first removes the column's cells, then recreates them from the
                // same cell models through CellFactory.Create.
                case TableColumnAction.TypeChanged:
                    RemoveCellsInColumn(e.ColumnModel);
                    AddCellsInColumn(e.ColumnModel);
                    break;
                // Ending a resize only invalidates measure, so the desired size is recomputed from
                // the new widths. During the resize itself only this column's cells are moved.
                case TableColumnAction.WidthResizeEnded:
                    InvalidateMeasure();
                    break;
                case TableColumnAction.XOffsetChanged:
                case TableColumnAction.WidthResizeStarted:
                case TableColumnAction.WidthResize:
                case TableColumnAction.Drag:
                case TableColumnAction.DragEnded:
                case TableColumnAction.NameChanged:
                    RepositionCellsInColumn(e.ColumnModel);
                    break;
                case TableColumnAction.DragStarted:
                    BringToFrontDraggableCells();
                    break;
            }
        }
        //------------------------------------
    }
}
