using System.Windows;
using System.Windows.Controls;

namespace UI;

/// <summary>
/// Lays its children out in one row, each at its desired width and the full height, the row placed at the left, in
/// the middle or at the right of the panel as Horizontal says.
/// </summary>
public class EvvivioPanel : Panel
{
    public static readonly DependencyProperty HorizontalProperty = DependencyProperty.Register(
        nameof(Horizontal), typeof(HorizontalAlignment), typeof(EvvivioPanel),
        new FrameworkPropertyMetadata(HorizontalAlignment.Left, FrameworkPropertyMetadataOptions.AffectsArrange));

    public HorizontalAlignment Horizontal
    {
        get => (HorizontalAlignment)GetValue(HorizontalProperty);
        set => SetValue(HorizontalProperty, value);
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        double width = 0, height = 0;
        foreach (UIElement child in InternalChildren)
        {
            child.Measure(new Size(double.PositiveInfinity, availableSize.Height));
            width += child.DesiredSize.Width;
            height = Math.Max(height, child.DesiredSize.Height);
        }

        return new Size(width, height);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        var total = InternalChildren.Cast<UIElement>().Sum(c => c.DesiredSize.Width);
        var x = Horizontal switch
        {
            HorizontalAlignment.Right => Math.Max(0, finalSize.Width - total),
            HorizontalAlignment.Center => Math.Max(0, (finalSize.Width - total) / 2),
            _ => 0
        };
        foreach (UIElement child in InternalChildren)
        {
            child.Arrange(new Rect(x, 0, child.DesiredSize.Width, finalSize.Height));
            x += child.DesiredSize.Width;
        }

        return finalSize;
    }
}
