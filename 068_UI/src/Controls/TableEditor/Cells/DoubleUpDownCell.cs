/*
 * Cell control that the factory creates for double columns. Overriding its style key lets the
 * theme give it its own template.
 */
using System.Windows;
using UI.Controls.TableEditor.Core.Models;

namespace UI.Controls.TableEditor.Cells;

internal sealed class DoubleUpDownCell : Cell
{
    static DoubleUpDownCell()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(DoubleUpDownCell), new FrameworkPropertyMetadata(typeof(DoubleUpDownCell)));
    }

    internal DoubleUpDownCell(CellModel cellModel) : base(cellModel)
    {
    }
}
