/*
 * A label control whose text is the Number string; the static constructor keys its default style
 * to NumberBox, so its look comes from a theme style for that type.
 */
using System.Windows;
using System.Windows.Controls;

namespace UI.Controls.ScriptTreeView.GoToArrows;

internal class NumberBox : Control
{
    public static readonly DependencyProperty NumberProperty = DependencyProperty.Register(
        nameof(Number),
        typeof(string),
        typeof(NumberBox),
        new UIPropertyMetadata(null));

    public NumberBox()
    {
    }

    static NumberBox()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(NumberBox), new FrameworkPropertyMetadata(typeof(NumberBox)));
    }

    public string Number
    {
        get => (string)GetValue(NumberProperty);
        set => SetValue(NumberProperty, value);
    }
}
