/*
 * WPF control that edits a DataTable through a TableModel of columns, rows and cells, shown by
 * three template presenters. Assigning Source rebuilds the model from that table. While
 * AlwaysUpdateSource is true, the model's DataTableWriter writes each edit straight back into
 * Source; otherwise UpdateSource copies the whole model into it on demand. IsTableChanged turns
 * true on content edits after the last load of Source and returns to false on the next load.
 * Notifications raised by the model are forwarded through NotificationOccurred.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using UI.Controls.TableEditor.Core;
using UI.Controls.TableEditor.Core.Models;

namespace UI.Controls.TableEditor
{
    /// <summary>
    /// These template parts are looked up by name in OnApplyTemplate, and the three presenters
    /// receive the shared TableModel.
    /// </summary>
    [TemplatePart(Name = ColumnHeadersPresenterPartName, Type = typeof(ColumnHeadersPresenter))]
    [TemplatePart(Name = CellsPresenterPartName, Type = typeof(CellsPresenter))]
    [TemplatePart(Name = RowHeadersPresenterPartName, Type = typeof(RowHeadersPresenter))]
    [TemplatePart(Name = AddColumnButtonPartName, Type = typeof(Button))]
    public sealed class TableEditor : Control
    {
        private const string ColumnHeadersPresenterPartName = "PART_ColumnHeadersPresenter";
        private const string CellsPresenterPartName = "PART_CellsPresenter";
        private const string RowHeadersPresenterPartName = "PART_RowHeadersPresenter";
        private const string AddColumnButtonPartName = "PART_AddColumnButton";
        private ColumnHeadersPresenter? _columnHeadersPresenter;
        private CellsPresenter? _cellsPresenter;
        private RowHeadersPresenter? _rowHeadersPresenter;
        private Button? _addColumnButton;
        /// <summary>
        /// Created once per control and kept across Source changes; only its content is rebuilt.
        /// </summary>
        private readonly TableModel _tableModel;

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register(nameof(Source),
                                        typeof(DataTable),
                                        typeof(TableEditor),
                                        new PropertyMetadata(null, SourcePropertyChanged));

        /// <summary>
        /// Read-only from outside, because only the private key can set it.
        /// </summary>
        private static readonly DependencyPropertyKey IsTableChangedPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(IsTableChanged),
                                                typeof(bool),
                                                typeof(TableEditor),
                                                new PropertyMetadata(false));

        public static readonly DependencyProperty IsTableChangedProperty = IsTableChangedPropertyKey.DependencyProperty;

        /// <summary>
        /// Defaults to true, so edits reach Source at once unless this is turned off.
        /// </summary>
        private static readonly DependencyProperty AlwaysUpdateSourceProperty =
            DependencyProperty.Register(nameof(AlwaysUpdateSource),
                                        typeof(bool),
                                        typeof(TableEditor),
                                        new PropertyMetadata(true, AlwaysUpdateSourcePropertyChanged));

        static TableEditor()
        {
            // Makes the control use the default style keyed by its own type, which supplies the
            // template with the named parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TableEditor), new FrameworkPropertyMetadata(typeof(TableEditor)));
        }

        public TableEditor()
        {
            _tableModel = new TableModel();
            _tableModel.NotificationOccurred += TableModel_NotificationOccurred;
        }

        public DataTable Source
        {
            get => (DataTable)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public bool IsTableChanged
        {
            get => (bool)GetValue(IsTableChangedProperty);
            private set => SetValue(IsTableChangedPropertyKey, value);
        }

        public bool AlwaysUpdateSource
        {
            get => (bool)GetValue(AlwaysUpdateSourceProperty);
            set => SetValue(AlwaysUpdateSourceProperty, value);
        }

        /// <summary>
        /// If some info message occurs, current event is raised.
        /// </summary>
        public event EventHandler<string>? NotificationOccurred;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A presenter part missing from the template yields null, and
            // SetTableModelForPresenters then skips it.
            _columnHeadersPresenter = (ColumnHeadersPresenter?)GetTemplateChild(ColumnHeadersPresenterPartName);
            _cellsPresenter = (CellsPresenter?)GetTemplateChild(CellsPresenterPartName);
            _rowHeadersPresenter = (RowHeadersPresenter?)GetTemplateChild(RowHeadersPresenterPartName);
            _addColumnButton = (Button?)GetTemplateChild(AddColumnButtonPartName);

            SetTableModelForPresenters();

            _addColumnButton!.Click += AddColumnButton_Click;
        }

        private void SetTableModelForPresenters()
        {
            _columnHeadersPresenter?.SetTableModel(_tableModel);
            _rowHeadersPresenter?.SetTableModel(_tableModel);
            _cellsPresenter?.SetTableModel(_tableModel);
        }

        /// <summary>
        /// Adds a string column with a generated name after the existing columns.
        /// </summary>
        private void AddColumnButton_Click(object sender, RoutedEventArgs e) => _tableModel?.ColumnsRowsService.AddColumn();

        /// <summary>
        /// Rewrites Source in place from the model: first the columns in sorted order with their
        /// chosen types, then one DataRow per non-empty row. Blank rows, including the trailing one
        /// kept for input, are left out. This is needed when AlwaysUpdateSource is false, since
        /// nothing else writes edits back then.
        /// </summary>
        public void UpdateSource()
        {
            if (_tableModel == null || Source == null)
            {
                return;
            }

            var targetDataTable = Source;
            // Columns and rows are cleared and re-created, so any column or row data in the
            // DataTable that is not in the model is lost.
            targetDataTable.Columns.Clear();
            targetDataTable.Rows.Clear();

            _tableModel.Columns.Sort();

            foreach (var column in _tableModel.Columns)
            {
                targetDataTable.Columns.Add(column.Name, column.SelectedType);
            }

            _tableModel.Rows.Sort();
            for (var n = 0; n < _tableModel.Rows.Count; n++)
            {
                var row = _tableModel.Rows[n];

                if (row.IsEmpty)
                {
                    continue;
                }

                // Each row's cells are sorted so that cell i lines up with column i of the
                // DataTable.
                row.Cells.Sort();
                var dataRow = targetDataTable.NewRow();
                for (var i = 0; i < _tableModel.Columns.Count; i++)
                {
                    var cellValue = row.Cells[i].Value;
                    if (cellValue == null)
                    {
                        // Null values are stored as DBNull.Value.
                        dataRow[i] = DBNull.Value;
                    }
                    else
                    {
                        dataRow[i] = cellValue;
                    }
                }
                targetDataTable.Rows.Add(dataRow);
            }

            Source = targetDataTable;
        }

        private void HandleSourceChanged()
        {
            // Setting Source to null leaves the model and its previous Source as they are.
            if (Source != null)
            {
                _tableModel.Source = Source;

                // The writer and the IsTableChanged handlers are detached while the model is
                // rebuilt from Source. As a result, the rebuild's add and remove events neither
                // write back into the same DataTable nor mark the table as changed.
                _tableModel.DisableDataTableWriter();
                UnsubscribeFromTableInnersChanged();

                _tableModel.ColumnsRowsService.InitFromDataTable(Source);

                if (AlwaysUpdateSource)
                {
                    _tableModel.EnableDataTableWriter();
                }

                // A freshly loaded table counts as unchanged; edits made after this point set
                // IsTableChanged.
                IsTableChanged = false;
                SubscribeOnTableInnersChanged();
            }
        }

        /// <summary>
        /// Switching this on only sends later edits to Source. Edits made while it was off reach
        /// Source only through UpdateSource.
        /// </summary>
        private void HandleAlwaysUpdateSourceChanged()
        {
            if (AlwaysUpdateSource)
            {
                _tableModel.EnableDataTableWriter();
                return;
            }
            _tableModel.DisableDataTableWriter();
        }

        /// <summary>
        /// Dependency property callbacks are static, so they forward the change to the instance.
        /// </summary>
        private static void SourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((TableEditor)d).HandleSourceChanged();
        private static void AlwaysUpdateSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((TableEditor)d).HandleAlwaysUpdateSourceChanged();

        private void TableModel_NotificationOccurred(object sender, string e) => NotificationOccurred?.Invoke(this, e);

        private void SubscribeOnTableInnersChanged()
        {
            _tableModel.ColumnChanged += HandleTableModelColumnChanged;
            _tableModel.RowChanged += HandleTableModelRowChanged;
            _tableModel.ColumnsOrderChanged += HandleTableModelColumnsOrderChanged;
            _tableModel.RowsOrderChanged += HandleTableModelRowsOrderChanged;
            _tableModel.CellValueChanged += HandleTableModelCellValueChanged;
        }

        private void UnsubscribeFromTableInnersChanged()
        {
            _tableModel.ColumnChanged -= HandleTableModelColumnChanged;
            _tableModel.RowChanged -= HandleTableModelRowChanged;
            _tableModel.ColumnsOrderChanged -= HandleTableModelColumnsOrderChanged;
            _tableModel.RowsOrderChanged -= HandleTableModelRowsOrderChanged;
            _tableModel.CellValueChanged -= HandleTableModelCellValueChanged;
        }

        /// <summary>
        /// Layout and drag actions do not alter content and leave IsTableChanged alone. Every other
        /// action, such as adding, removing, renaming or retyping a column, sets it.
        /// </summary>
        private void HandleTableModelColumnChanged(object sender, TableColumnChangedEventArgs e)
        {
            switch (e.Action)
            {
                case TableColumnAction.WidthResize:
                case TableColumnAction.WidthResizeStarted:
                case TableColumnAction.WidthResizeEnded:
                case TableColumnAction.Drag:
                case TableColumnAction.DragStarted:
                case TableColumnAction.DragEnded:
                case TableColumnAction.XOffsetChanged:
                    break;
                default:
                    IsTableChanged = true;
                    break;
            }
        }

        /// <summary>
        /// Rows follow the same rule: dragging and Y offset changes are ignored, and all other
        /// actions set IsTableChanged.
        /// </summary>
        private void HandleTableModelRowChanged(object sender, TableRowChangedEventArgs e)
        {
            switch (e.Action)
            {
                case TableRowAction.Drag:
                case TableRowAction.DragStarted:
                case TableRowAction.DragEnded:
                case TableRowAction.YOffsetChanged:
                    break;
                default:
                    IsTableChanged = true;
                    break;
            }
        }

        /// <summary>
        /// Reordering columns or rows counts as a change, even though the drag actions themselves
        /// do not.
        /// </summary>
        private void HandleTableModelColumnsOrderChanged(object sender, EventArgs e) => IsTableChanged = true;

        private void HandleTableModelRowsOrderChanged(object sender, EventArgs e) => IsTableChanged = true;

        private void HandleTableModelCellValueChanged(object sender, CellModel e) => IsTableChanged = true;
    }
}
