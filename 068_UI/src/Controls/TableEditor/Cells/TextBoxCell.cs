/*
 * Cell control that the factory creates for string columns. Overriding its style key lets the
 * theme give it its own template.
 */
using System.Windows;
using UI.Controls.TableEditor.Core.Models;

namespace UI.Controls.TableEditor.Cells;

internal sealed class TextBoxCell : Cell
{
    static TextBoxCell()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(TextBoxCell), new FrameworkPropertyMetadata(typeof(TextBoxCell)));
    }

    internal TextBoxCell(CellModel cellModel) : base(cellModel)
    {
    }
}
