/*
 * Cell control that the factory creates for bool columns. Overriding its style key lets the theme
 * give it its own template.
 */
using System.Windows;
using UI.Controls.TableEditor.Core.Models;

namespace UI.Controls.TableEditor.Cells;

internal sealed class CheckBoxCell : Cell
{
    static CheckBoxCell()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(CheckBoxCell), new FrameworkPropertyMetadata(typeof(CheckBoxCell)));
    }

    internal CheckBoxCell(CellModel cellModel) : base(cellModel)
    {
    }
}
