/*
 * Cell control that the factory creates for int columns. Overriding its style key lets the theme
 * give it its own template.
 */
using System.Windows;
using UI.Controls.TableEditor.Core.Models;

namespace UI.Controls.TableEditor.Cells;

internal sealed class IntegerUpDownCell : Cell
{
    static IntegerUpDownCell()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(IntegerUpDownCell), new FrameworkPropertyMetadata(typeof(IntegerUpDownCell)));
    }

    internal IntegerUpDownCell(CellModel cellModel) : base(cellModel)
    {
    }
}
