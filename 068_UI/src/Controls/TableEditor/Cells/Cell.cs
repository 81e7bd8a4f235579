/*
 * Base WPF control for one table cell. It holds the cell's model in a dependency property, and
 * each instance attaches its own RepositionBehavior through the Behaviors Interaction API.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using UI.Behaviors;
using UI.Controls.TableEditor.Core.Models;

namespace UI.Controls.TableEditor.Cells;

internal abstract class Cell : Control
{
    public static readonly DependencyProperty CellModelProperty =
        DependencyProperty.Register(nameof(CellModel), typeof(CellModel), typeof(Cell), new PropertyMetadata(null));

    /// <summary>
    /// Sets the default style key to Cell. Each subclass overrides it again, so the theme can
    /// supply a separate style for every cell kind.
    /// </summary>
    static Cell()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(Cell), new FrameworkPropertyMetadata(typeof(Cell)));
    }

    public CellModel CellModel
    {
        get => (CellModel)GetValue(CellModelProperty);
        set => SetValue(CellModelProperty, value);
    }

    /// <summary>
    /// The model is stored before the behavior is created. The behavior is kept in a property so
    /// other code can reach this instance's copy.
    /// </summary>
    internal Cell(CellModel cellModel)
    {
        CellModel = cellModel;
        RepositionBehavior = new RepositionBehavior();
        Interaction.GetBehaviors(this).Add(RepositionBehavior);
    }

    internal RepositionBehavior RepositionBehavior
    {
        get;
        private set;
    }
}
