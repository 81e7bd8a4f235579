/*
 * Cell control that the factory creates for DateTime columns. Overriding its style key lets the
 * theme give it its own template.
 */
using System.Windows;
using UI.Controls.TableEditor.Core.Models;

namespace UI.Controls.TableEditor.Cells;

internal sealed class DateTimePickerCell : Cell
{
    static DateTimePickerCell()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimePickerCell), new FrameworkPropertyMetadata(typeof(DateTimePickerCell)));
    }

    internal DateTimePickerCell(CellModel cellModel) : base(cellModel)
    {
    }
}
