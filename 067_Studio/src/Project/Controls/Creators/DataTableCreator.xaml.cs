/*
 * Edits a copy of a DataTable in a DataGrid and writes it back to the caller's table only on Save.
 * Assigning Table keeps the original aside and stores a copy, and that copy's change callback
 * points the grid at the copy's DefaultView. Every later column edit (add, rename, delete, move,
 * drag-reorder) is applied to both the copy's Columns and the grid's Columns, so their orders stay
 * aligned. Save rebuilds the original's columns and rows from the copy and closes the window with
 * a true dialog result. Close closes it with false and leaves the original untouched.
 */
using VALVINOR;
using VALVINOR.Core;
using VALVINOR.Engine;
using Studio.LocalizationUI;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using UI;

namespace Studio.Project.Controls.Creators
{
    public partial class DataTableCreator : UI.Controls.EditorControl
    {
        /// <summary>
        /// Any new value, including the copy stored by the Table setter, rebinds the grid to that
        /// table's DefaultView.
        /// </summary>
        public static readonly DependencyProperty TableProperty =
                DependencyProperty.Register("Table", typeof(DataTable), typeof(DataTableCreator),
                                        new UIPropertyMetadata(new PropertyChangedCallback((obj, e) =>
                                        {
                                            ((obj as DataTableCreator)).RebuildDatagrid();
                                        })));

        public static readonly DependencyProperty ScriptContextProperty =
                DependencyProperty.Register("ScriptContext", typeof(Context), typeof(DataTableCreator), new PropertyMetadata(null));

        /// <summary>
        /// The caller's table, which Save writes into. Only the CLR Table setter assigns it.
        /// </summary>
        private DataTable _initialTable;

        /// <summary>
        /// Header text captured on focus. LostFocus uses it both to find the column being renamed
        /// and to restore the text when the new name is rejected.
        /// </summary>
        private string _oldEditingColumnName;

        /// <summary>
        /// Toggle button whose context menu was opened last. GetColumnName falls back to it when
        /// the menu has no PlacementTarget.
        /// </summary>
        private UIElement lastPlacementTarget;

        /// <summary>
        /// Display index of the dragged column when the drag starts, read again when the drop
        /// completes.
        /// </summary>
        private int _reorderingIndex;

        public DataTable Table
        {
            get => GetValue(TableProperty) as DataTable;
            set
            {
                _initialTable = value;
                // The value must be non-null because Copy is called on it. All editing then
                // happens on the copy.
                SetValue(TableProperty, value.Copy());
            }
        }
        public Context ScriptContext
        {
            get => (Context)GetValue(ScriptContextProperty);
            set { SetValue(ScriptContextProperty, value); }
        }

        public DataTableCreator()
        {
            InitializeComponent();
        }


        private void ApplicationCommand_New_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        private void ApplicationCommand_Save_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Columns are rebuilt from name and data type only, and rows are then imported into
            // that schema, so the original takes the copy's column order and row values.
            _initialTable.Columns.Clear();
            _initialTable.Rows.Clear();

            foreach (DataColumn column in Table.Columns)
            {
                _initialTable.Columns.Add(column.ColumnName, column.DataType);
            }

            foreach (DataRow row in Table.Rows)
            {
                _initialTable.ImportRow(row);
            }

            CloseWindow(true);
            e.Handled = true;
        }

        private void ApplicationCommand_Save_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void ApplicationCommand_Close_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            CloseWindow(false);
            e.Handled = true;
        }

        private void dataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            if (e.Column is DataGridBoundColumn col)
            {
                // Binds through the DataRowView indexer by column name, the same path form used
                // for columns added by AddColumnButton_Click.
                col.Binding = new System.Windows.Data.Binding("[" + e.PropertyName + "]");

                col.HeaderStyle = Resources["DataGridColumnHeaderStyle"] as Style;
            }
        }

        private void AddColumnButton_Click(object sender, RoutedEventArgs e)
        {
            // Picks the first i in 1..Count whose default name is unused, falling back to 0. For
            // example, with two columns named by arguments 2 and 3, i=1 and i=2 are taken, so
            // FirstOrDefault gives 0 and the name for argument 1 is used, which cannot clash
            // because all Count columns are already accounted for.
            string columnName = GetDefaultColumnName(Enumerable.Range(1, Table.Columns.Count)
                .FirstOrDefault(i => !Table.Columns.Cast<DataColumn>().Any(column => column.ColumnName == GetDefaultColumnName(i))));

            Table.Columns.Add(columnName);

            var column = new DataGridTextColumn
            {
                Binding = new System.Windows.Data.Binding("[" + columnName + "]"),
                Header = columnName,
                HeaderStyle = Resources["DataGridColumnHeaderStyle"] as Style
            };

            dataGrid.Columns.Add(column);
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            _oldEditingColumnName = (sender as TextBox).Text;
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;

            // A blank name, or one already in use, restores the old text. An unchanged name also
            // matches here because the column finds itself, so the same text is simply restored.
            if (string.IsNullOrWhiteSpace(textBox.Text) || Table.Columns.Cast<DataColumn>().Any(x => x.ColumnName == textBox.Text))
            {
                textBox.Text = _oldEditingColumnName;
                e.Handled = true;
                return;
            }

            // The table column is renamed first. The grid column is then found by its header,
            // which still holds the old name.
            Table.Columns[_oldEditingColumnName].ColumnName = textBox.Text;

            dataGrid.Columns.Cast<DataGridColumn>().FirstOrDefault(column => column.Header.Equals(_oldEditingColumnName)).Header = textBox.Text;
        }

        private void TextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Moving focus to the grid makes the header TextBox lose focus, so both Enter and
            // Escape go through TextBox_LostFocus, which accepts or rejects the name there.
            if (e.Key == System.Windows.Input.Key.Enter || e.Key == System.Windows.Input.Key.Escape)
            {
                if (!(sender is TextBox))
                    return;

                var textBox = sender as TextBox;
                var parentGrid = textBox.FindVisualAncestor<DataGrid>();
                parentGrid.Focus();
            }
        }

        /// <summary>
        /// Opens the header's context menu at the pointer and marks the press handled, so the
        /// toggle button does not process it further.
        /// </summary>
        private void ToggleButton_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var toggleButton = sender as ToggleButton;
            lastPlacementTarget = toggleButton;
            toggleButton.ContextMenu.Placement = PlacementMode.MousePoint;
            toggleButton.ContextMenu.IsOpen = true;
            e.Handled = true;
        }

        private void ContextMenu_MoveColumnToTheLeft_Click(object sender, RoutedEventArgs e)
        {
            // An unknown or empty name gives index -1, which VerifyIndex rejects. An offset of 1
            // accepts 1 to Count-1 (for three columns, 1..2), so the first column cannot move
            // left.
            int targetColumnIndex = GetColumnIndex(GetColumnName(sender));

            if (!VerifyIndex(targetColumnIndex, 1)) return;

            int swapDelta = -1;

            SwapNearColumns(targetColumnIndex, swapDelta);
        }

        private void ContextMenu_MoveColumnToTheRight_Click(object sender, RoutedEventArgs e)
        {
            int targetColumnIndex = GetColumnIndex(GetColumnName(sender));

            // The default offset of 0 accepts 0 to Count-2 (for three columns, 0..1), so the last
            // column cannot move right.
            if (!VerifyIndex(targetColumnIndex)) return;

            int swapDelta = 1;

            SwapNearColumns(targetColumnIndex, swapDelta);
        }

        private void ContextMenu_DeleteColumn_Click(object sender, RoutedEventArgs e)
        {
            var columnName = GetColumnName(sender);
            Table.Columns.Remove(columnName);
            dataGrid.Columns.Remove(dataGrid.Columns.FirstOrDefault(x => x.Header.Equals(columnName)));
        }

        private void CloseWindow(bool dialogResult = false)
        {
            // Setting DialogResult requires the window to have been opened with ShowDialog, which
            // then returns this value.
            var window = GetWindow(this);
            window.DialogResult = dialogResult;
            window.Close();
        }

        private void DataGridColumnReorderedHandler(object sender, DataGridColumnEventArgs e)
        {
            // Both collections are reordered the same way: the table column at the old index takes
            // the new display index as its ordinal, and the grid column moves from the old index
            // to the new one.
            Table.Columns[_reorderingIndex].SetOrdinal(e.Column.DisplayIndex);
            dataGrid.Columns.Move(_reorderingIndex, e.Column.DisplayIndex);
        }

        private void DataGridColumnReorderingHandler(object sender, DataGridColumnReorderingEventArgs e)
        {
            _reorderingIndex = e.Column.DisplayIndex;
        }

        internal static string GetDefaultColumnName(int i)
        {
            // i is shifted by one, so the fallback of 0 in AddColumnButton_Click yields the name
            // for 1.
            return string.Format(UIElements.Creators_DataTableCreator_DefaultColumnName, (i + 1));
        }

        private void RebuildDatagrid()
        {
            dataGrid.ItemsSource = Table.DefaultView;
        }
        /// <summary>
        /// Walks from the menu's placement target up to its DataGridColumnHeader and returns the
        /// header content as the column name. Any step that does not fit returns an empty string.
        /// </summary>
        private string GetColumnName(object sender)
        {
            if (!(sender is MenuItem menuItem))
                return string.Empty;

            if (menuItem.Parent is not ContextMenu ctxMenu)
                return string.Empty;

            if (ctxMenu.PlacementTarget == null)
            {
                ctxMenu.PlacementTarget = lastPlacementTarget;
            }

            var header = ctxMenu.PlacementTarget.FindVisualAncestor<DataGridColumnHeader>();

            return header?.Content?.ToString() ?? string.Empty;
        }

        private int GetColumnIndex(string columnName)
        {
            return Table.Columns.IndexOf(Table.Columns[columnName]);
        }

        private bool VerifyIndex(int targetIndex, int offsetFromFirst = 0)
        {
            if (targetIndex < 0 + offsetFromFirst || targetIndex > Table.Columns.Count - 2 + offsetFromFirst)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Relies on the table column at targetIndex sitting at the same index in the grid. For
        /// target 2 and delta -1, the table column gets ordinal 1 (the former ordinal-1 column
        /// shifts to 2), and the grid column at 2 is removed and reinserted at 1.
        /// </summary>
        private void SwapNearColumns(int targetIndex, int swapIndex)
        {
            SwapNearColumnsInTable(targetIndex, swapIndex);
            SwapNearColumnsInGrid(targetIndex, swapIndex);
        }

        private void SwapNearColumnsInTable(int targetIndex, int swapIndex)
        {
            Table.Columns[targetIndex].SetOrdinal(targetIndex + swapIndex);
        }
        private void SwapNearColumnsInGrid(int targetIndex, int swapIndex)
        {
            var dataGridColumn = dataGrid.Columns[targetIndex];
            dataGrid.Columns.RemoveAt(targetIndex);
            dataGrid.Columns.Insert(targetIndex + swapIndex, dataGridColumn);
        }
    }
}
