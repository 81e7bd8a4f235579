/*
 * After every layout pass, shifts a button horizontally through its right margin, using the bound
 * ScrollViewer's viewport width, its content width and its horizontal offset.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace Studio.Behaviors;

internal sealed class TreeViewItemHideButtonBehavior : Behavior<Button>
{
    public static readonly DependencyProperty ScrollViewerProperty = DependencyProperty.Register(
        "ScrollViewer",
        typeof(ScrollViewer),
        typeof(TreeViewItemHideButtonBehavior),
        new ()
    );

    public ScrollViewer ScrollViewer
    {
        get => GetValue(ScrollViewerProperty) as ScrollViewer;
        set => SetValue(ScrollViewerProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        AssociatedObject.LayoutUpdated += AssociatedObject_LayoutUpdated;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        AssociatedObject.LayoutUpdated -= AssociatedObject_LayoutUpdated;
    }

    private void AssociatedObject_LayoutUpdated(
        object? sender,
        EventArgs e
    )
    {
        if (ScrollViewer is null || ScrollViewer.Content is not FrameworkElement)
            return;

        // Right margin = -(viewport - content) - offset. For example, viewport 200, content 300
        // and offset 50 give -(-100) - 50 = 50. Viewport 300, content 200 and offset 0 give -100.
        AssociatedObject.Margin = new (0,
            0,
            -(ScrollViewer.ViewportWidth - ((FrameworkElement)ScrollViewer.Content).ActualWidth) - ScrollViewer.HorizontalOffset,
            0
        );
    }
}
