/*
 * Data for one table cell: its value plus the column and row it belongs to. Whenever the value
 * changes, the owning TableModel raises its CellValueChanged event. Cells can also be ordered by
 * row and then by column.
 */
using System;
using System.Windows;

namespace UI.Controls.TableEditor.Core.Models;

internal sealed class CellModel : DependencyObject, IComparable<CellModel>
{
    private readonly TableModel _tableModel;

    public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register(nameof(Value), typeof(object), typeof(CellModel), new PropertyMetadata(null, ValuePropertyChanged));

    public static readonly DependencyProperty ColumnModelProperty =
        DependencyProperty.Register(nameof(ColumnModel), typeof(ColumnModel), typeof(CellModel), new PropertyMetadata(null));

    public static readonly DependencyProperty RowModelProperty =
        DependencyProperty.Register(nameof(RowModel), typeof(RowModel), typeof(CellModel), new PropertyMetadata(null));

    public object Value
    {
        get => GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public ColumnModel ColumnModel
    {
        get => (ColumnModel)GetValue(ColumnModelProperty);
        set => SetValue(ColumnModelProperty, value);
    }

    public RowModel RowModel
    {
        get => (RowModel)GetValue(RowModelProperty);
        set => SetValue(RowModelProperty, value);
    }

    /// <summary>
    /// The table reference is stored first, because a later Value change calls back into it. Value
    /// itself is not set here and stays null.
    /// </summary>
    internal CellModel(TableModel tableModel, ColumnModel columnModel, RowModel rowModel)
    {
        _tableModel = tableModel;
        ColumnModel = columnModel;
        RowModel = rowModel;
    }

    /// <summary>
    /// A null other compares as equal. Otherwise both cells get a row-major position from the
    /// table's current column count. For example, with 4 columns, row 2 column 1 gives 4*2+1 = 9,
    /// which sorts after row 1 column 3 at 7.
    /// </summary>
    public int CompareTo(CellModel other)
    {
        if (other == null)
        {
            return 0;
        }

        var thisIndex = _tableModel.Columns.Count * RowModel.Index + ColumnModel.Index;
        var otherIndex = _tableModel.Columns.Count * other.RowModel.Index + other.ColumnModel.Index;

        if (thisIndex < otherIndex)
        {
            return -1;
        }
        else if (thisIndex == otherIndex)
        {
            return 0;
        }

        return 1;
    }

    private void RaiseValueChanged()
    {
        _tableModel.RaiseCellValueChanged(this);
    }

    /// <summary>
    /// WPF calls this only when the effective value actually changes, so assigning the same value
    /// again raises no table event.
    /// </summary>
    private static void ValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var cellModel = (CellModel)d;
        cellModel.RaiseValueChanged();
    }
}
