/*
 * Model for one table column. It holds the name, the selected value type, the horizontal position,
 * the width, and the drag and resize flags as dependency properties, plus the list of cells in the
 * column. Change callbacks recompute the cached geometry and report each change to the owning
 * TableModel as a TableColumnChangedEventArgs. While dragging, the TableModel may reorder columns.
 * Name changes pass through coercion that rejects empty or duplicate names. Changing the type
 * re-parses the cell values and resets the width.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using UI.Controls.TableEditor.Core.Services;
using UI.LocalizationUI;

namespace UI.Controls.TableEditor.Core.Models;

internal sealed class ColumnModel : DependencyObject, IComparable<ColumnModel>
{
    private readonly TableModel _tableModel;
    /// <summary>
    /// Each column has its own service instance. It supplies the available types, the default width
    /// for a type and value parsing.
    /// </summary>
    private readonly ColumnTypesService _columnTypesService = new();

    /// <summary>
    /// The coerce callback runs before the change callback. A rejected name is coerced back to the
    /// current one, so no NameChanged event follows.
    /// </summary>
    public static readonly DependencyProperty NameProperty =
        DependencyProperty.Register(nameof(Name), typeof(string), typeof(ColumnModel), new PropertyMetadata(null, NamePropertyChanged, HandleCoerceNameCallback));

    public static readonly DependencyProperty AvailableTypesProperty =
        DependencyProperty.Register(nameof(AvailableTypes), typeof(ObservableCollection<Type>), typeof(ColumnModel), new PropertyMetadata(null));

    /// <summary>
    /// Defaults to string, so a new column maps to a text box cell and setting string again does
    /// not trigger a type change.
    /// </summary>
    public static readonly DependencyProperty SelectedTypeProperty =
        DependencyProperty.Register(nameof(SelectedType), typeof(Type), typeof(ColumnModel), new PropertyMetadata(typeof(string), SelectedTypePropertyChanged));

    public static readonly DependencyProperty IndexProperty =
        DependencyProperty.Register(nameof(Index), typeof(int), typeof(ColumnModel), new PropertyMetadata(0));

    public static readonly DependencyProperty XOffsetProperty =
        DependencyProperty.Register(nameof(XOffset), typeof(double), typeof(ColumnModel), new PropertyMetadata(0.0, XOffsetPropertyChanged));

    public static readonly DependencyProperty WidthProperty =
        DependencyProperty.Register(nameof(Width), typeof(double), typeof(ColumnModel), new PropertyMetadata(0.0, WidthPropertyChanged));

    public static readonly DependencyProperty IsDraggingProperty =
        DependencyProperty.Register(nameof(IsDragging), typeof(bool), typeof(ColumnModel), new PropertyMetadata(false, IsDraggingPropertyChanged));

    public static readonly DependencyProperty IsResizingProperty =
        DependencyProperty.Register(nameof(IsResizing), typeof(bool), typeof(ColumnModel), new PropertyMetadata(false, IsResizingPropertyChanged));

    public static readonly DependencyProperty PreviousColumnProperty =
        DependencyProperty.Register(nameof(PreviousColumn), typeof(ColumnModel), typeof(ColumnModel), new PropertyMetadata(null));

    public string Name
    {
        get => (string)GetValue(NameProperty);
        set => SetValue(NameProperty, value);
    }

    public ObservableCollection<Type> AvailableTypes
    {
        get => (ObservableCollection<Type>)GetValue(AvailableTypesProperty);
        set => SetValue(AvailableTypesProperty, value);
    }

    public Type SelectedType
    {
        get => (Type)GetValue(SelectedTypeProperty);
        set => SetValue(SelectedTypeProperty, value);
    }

    public int Index
    {
        get => (int)GetValue(IndexProperty);
        set => SetValue(IndexProperty, value);
    }

    public double XOffset
    {
        get => (double)GetValue(XOffsetProperty);
        set => SetValue(XOffsetProperty, value);
    }

    public double Width
    {
        get => (double)GetValue(WidthProperty);
        set => SetValue(WidthProperty, value);
    }

    public bool IsDragging
    {
        get => (bool)GetValue(IsDraggingProperty);
        set => SetValue(IsDraggingProperty, value);
    }

    public bool IsResizing
    {
        get => (bool)GetValue(IsResizingProperty);
        set => SetValue(IsResizingProperty, value);
    }

    public ColumnModel PreviousColumn
    {
        get => (ColumnModel)GetValue(PreviousColumnProperty);
        set => SetValue(PreviousColumnProperty, value);
    }

    /// <summary>
    /// Filled by other code. OnSelectedTypeChanged re-parses every cell value listed here.
    /// </summary>
    internal List<CellModel> Cells { get; } = new List<CellModel>();

    /// <summary>
    /// The table is stored before Index and Width are set, because a non-zero width triggers
    /// OnWidthChanged, which calls the table. The type service is created by a field initializer,
    /// so it already exists when InitAvailableTypes runs.
    /// </summary>
    internal ColumnModel(TableModel table, int index, double width)
    {
        _tableModel = table;
        Index = index;
        Width = width;

        InitAvailableTypes();
    }

    /// <summary>
    /// These are cached from XOffset and Width and refreshed only when one of those two properties
    /// changes.
    /// </summary>
    internal double MiddlePointX { get; private set; }

    internal double RightSideX { get; private set; }

    /// <summary>
    /// A null other compares as equal. Otherwise columns are ordered by Index alone.
    /// </summary>
    public int CompareTo(ColumnModel other)
    {
        if (other == null)
        {
            return 0;
        }
        else if (Index < other.Index)
        {
            return -1;
        }
        else if (Index == other.Index)
        {
            return 0;
        }

        return 1;
    }

    /// <summary>
    /// Recomputes the geometry before raising the event, so handlers see up-to-date MiddlePointX
    /// and RightSideX.
    /// </summary>
    private void OnWidthChanged()
    {
        SetMiddlePointX();
        SetRightSideX();
        _tableModel.RaiseColumnChanged(new TableColumnChangedEventArgs(TableColumnAction.WidthResize, this));
    }

    private void OnXOffsetChanged()
    {
        SetMiddlePointX();
        SetRightSideX();

        // The Drag event comes before XOffsetChanged. TableModel reorders columns on Drag, so
        // Index may already differ when XOffsetChanged handlers run.
        if (IsDragging)
        {
            _tableModel.RaiseColumnChanged(new TableColumnChangedEventArgs(TableColumnAction.Drag, this));
        }

        _tableModel.RaiseColumnChanged(new TableColumnChangedEventArgs(TableColumnAction.XOffsetChanged, this));
    }

    private void OnDraggingStarted()
    {
        _tableModel.RaiseColumnChanged(new TableColumnChangedEventArgs(TableColumnAction.DragStarted, this));
    }

    private void OnDraggingEnded()
    {
        _tableModel.RaiseColumnChanged(new TableColumnChangedEventArgs(TableColumnAction.DragEnded, this));
    }

    private void OnWidthResizeStarted() => _tableModel.RaiseColumnChanged(new TableColumnChangedEventArgs(TableColumnAction.WidthResizeStarted, this));

    private void OnWidthResizeEnded() => _tableModel.RaiseColumnChanged(new TableColumnChangedEventArgs(TableColumnAction.WidthResizeEnded, this));

    private void OnNameChanged(DependencyPropertyChangedEventArgs e) => _tableModel.RaiseColumnChanged(new TableColumnChangedEventArgs(TableColumnAction.NameChanged, this, e.OldValue));

    /// <summary>
    /// Empty or null names, and names already used by another column, raise a notification and
    /// return the current Name, which keeps it unchanged. Comparing against this column itself is
    /// excluded, so setting the same name again is allowed.
    /// </summary>
    private object CoerceName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            _tableModel.RaiseNotificationOccurred(UIElements.TableEditor_EmptyColumnName_Message);
            return Name;
        }

        if (_tableModel.Columns.Any(c => c != this && c.Name == name))
        {
            _tableModel.RaiseNotificationOccurred(UIElements.TableEditor_RepeatedColumnName_Message);
            return Name;
        }

        return name;
    }

    /// <summary>
    /// The new width is assigned first, which raises a WidthResize event if it differs. Then each
    /// non-null value is turned into a string and parsed into the new type, and each reassignment
    /// raises CellValueChanged through its CellModel. TypeChanged is raised last.
    /// </summary>
    private void OnSelectedTypeChanged()
    {
        Width = _columnTypesService.GetColumnWidth(SelectedType);

        foreach (var cell in Cells)
        {
            // Null values are left null instead of being parsed.
            if (cell.Value != null)
            {
                cell.Value = _columnTypesService.TryParseValue(cell.Value.ToString(), SelectedType);
            }
        }

        _tableModel.RaiseColumnChanged(new TableColumnChangedEventArgs(TableColumnAction.TypeChanged, this));
    }

    private static void NamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var columnModel = (ColumnModel)d;
        columnModel.OnNameChanged(e);
    }

    private static object HandleCoerceNameCallback(DependencyObject d, object value)
    {
        var columnModel = (ColumnModel)d;

        return columnModel.CoerceName((string)value);
    }

    private static void XOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var columnModel = (ColumnModel)d;
        columnModel.OnXOffsetChanged();
    }

    private static void WidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var columnModel = (ColumnModel)d;
        columnModel.OnWidthChanged();
    }

    /// <summary>
    /// Each real transition of the flag maps to exactly one event: false to true gives DragStarted,
    /// and true to false gives DragEnded.
    /// </summary>
    private static void IsDraggingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var columnModel = (ColumnModel)d;

        if ((bool)e.NewValue)
        {
            columnModel.OnDraggingStarted();
        }
        else
        {
            columnModel.OnDraggingEnded();
        }
    }

    private static void IsResizingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var columnModel = (ColumnModel)d;

        if ((bool)e.NewValue)
        {
            columnModel.OnWidthResizeStarted();
        }
        else
        {
            columnModel.OnWidthResizeEnded();
        }
    }

    private static void SelectedTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var columnModel = (ColumnModel)d;
        columnModel.OnSelectedTypeChanged();
    }

    /// <summary>
    /// Removal is done by the table's ColumnsRowsService, not by this model.
    /// </summary>
    internal void Remove()
    {
        _tableModel.ColumnsRowsService.RemoveColumn(this);
    }

    private void InitAvailableTypes()
    {
        // Copies the service's types into a new collection, so changes to one column's list do not
        // affect another column.
        AvailableTypes = new ObservableCollection<Type>(_columnTypesService.AvailableTypes);
    }

    /// <summary>
    /// For example, XOffset 100 and Width 80 give MiddlePointX 140 and RightSideX 180.
    /// </summary>
    private void SetMiddlePointX()
    {
        MiddlePointX = XOffset + Width / 2;
    }

    private void SetRightSideX()
    {
        RightSideX = XOffset + Width;
    }
}
