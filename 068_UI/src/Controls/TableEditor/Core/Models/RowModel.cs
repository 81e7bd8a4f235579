/*
 * Model for one table row. It holds the index, an empty flag, the vertical position, the height
 * and a drag flag, plus the list of cells in the row. Position changes refresh the cached
 * MiddlePointY and BottomSideY and are reported to the TableModel. A Drag report there can lead
 * RowsRepositionService to swap indices with another row. Height changes only refresh the cache
 * and raise no event.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace UI.Controls.TableEditor.Core.Models;

internal sealed class RowModel : DependencyObject, IComparable<RowModel>
{
    private readonly TableModel _tableModel;

    public static readonly DependencyProperty IndexProperty =
        DependencyProperty.Register(nameof(Index), typeof(int), typeof(RowModel), new PropertyMetadata(0));

    /// <summary>
    /// Starts as true. The reposition service skips empty rows, so the dragged row is never swapped
    /// with them.
    /// </summary>
    public static readonly DependencyProperty IsEmptyProperty =
        DependencyProperty.Register(nameof(IsEmpty), typeof(bool), typeof(RowModel), new PropertyMetadata(true));

    public static readonly DependencyProperty YOffsetProperty =
        DependencyProperty.Register(nameof(YOffset), typeof(double), typeof(RowModel), new PropertyMetadata(0.0, YOffsetPropertyChanged));

    public static readonly DependencyProperty HeightProperty =
        DependencyProperty.Register(nameof(Height), typeof(double), typeof(RowModel), new PropertyMetadata(0.0, HeightPropertyChanged));

    public static readonly DependencyProperty IsDraggingProperty =
        DependencyProperty.Register(nameof(IsDragging), typeof(bool), typeof(RowModel), new PropertyMetadata(false, IsDraggingPropertyChanged));

    public static readonly DependencyProperty PreviousRowProperty =
        DependencyProperty.Register(nameof(PreviousRow), typeof(RowModel), typeof(RowModel), new PropertyMetadata(null));

    public int Index
    {
        get => (int)GetValue(IndexProperty);
        set => SetValue(IndexProperty, value);
    }

    public bool IsEmpty
    {
        get => (bool)GetValue(IsEmptyProperty);
        set => SetValue(IsEmptyProperty, value);
    }

    public double YOffset
    {
        get => (double)GetValue(YOffsetProperty);
        set => SetValue(YOffsetProperty, value);
    }

    public double Height
    {
        get => (double)GetValue(HeightProperty);
        set => SetValue(HeightProperty, value);
    }

    public bool IsDragging
    {
        get => (bool)GetValue(IsDraggingProperty);
        set => SetValue(IsDraggingProperty, value);
    }

    public RowModel PreviousRow
    {
        get => (RowModel)GetValue(PreviousRowProperty);
        set => SetValue(PreviousRowProperty, value);
    }

    /// <summary>
    /// Filled by other code, one entry per cell in this row.
    /// </summary>
    internal List<CellModel> Cells { get; } = new List<CellModel>();

    /// <summary>
    /// Only the table is stored here. Index, YOffset and Height are assigned later by other code.
    /// </summary>
    internal RowModel(TableModel tableModel)
    {
        _tableModel = tableModel;
    }

    internal double MiddlePointY { get; private set; }

    internal double BottomSideY { get; private set; }

    /// <summary>
    /// A null other compares as equal. Otherwise rows are ordered by Index alone.
    /// </summary>
    public int CompareTo(RowModel other)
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
    /// Geometry is refreshed before the events, because the reorder triggered by Drag reads
    /// MiddlePointY and BottomSideY.
    /// </summary>
    private void OnYOffsetChanged()
    {
        SetMiddlePointY();
        SetBottomSideY();

        // Drag is raised before YOffsetChanged, so a swap can already have changed Index when
        // YOffsetChanged handlers run.
        if (IsDragging)
        {
            _tableModel.RaiseRowChanged(new TableRowChangedEventArgs(TableRowAction.Drag, this));
        }

        _tableModel.RaiseRowChanged(new TableRowChangedEventArgs(TableRowAction.YOffsetChanged, this));
    }

    /// <summary>
    /// Unlike a column's width, a height change notifies nobody. The next YOffset change or drag
    /// reads the new values.
    /// </summary>
    private void OnHeightChanged()
    {
        SetMiddlePointY();
        SetBottomSideY();
    }

    private void OnDraggingStarted()
    {
        _tableModel.RaiseRowChanged(new TableRowChangedEventArgs(TableRowAction.DragStarted, this));
    }

    private void OnDraggingEnded()
    {
        _tableModel.RaiseRowChanged(new TableRowChangedEventArgs(TableRowAction.DragEnded, this));
    }

    private static void YOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var rowModel = (RowModel)d;
        rowModel.OnYOffsetChanged();
    }

    private static void HeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var rowModel = (RowModel)d;
        rowModel.OnHeightChanged();
    }

    /// <summary>
    /// Each real transition of the flag maps to exactly one event: false to true gives DragStarted,
    /// and true to false gives DragEnded.
    /// </summary>
    private static void IsDraggingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var rowModel = (RowModel)d;

        if ((bool)e.NewValue)
        {
            rowModel.OnDraggingStarted();
        }
        else
        {
            rowModel.OnDraggingEnded();
        }
    }

    /// <summary>
    /// Removal is done by the table's ColumnsRowsService, not by this model.
    /// </summary>
    internal void Remove()
    {
        _tableModel.ColumnsRowsService.RemoveRow(this);
    }

    /// <summary>
    /// For example, YOffset 60 and Height 30 give MiddlePointY 75 and BottomSideY 90.
    /// </summary>
    private void SetMiddlePointY()
    {
        MiddlePointY = YOffset + Height / 2;
    }

    private void SetBottomSideY()
    {
        BottomSideY = YOffset + Height;
    }
}
