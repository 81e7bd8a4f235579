/*
 * Defines attached properties for a ScrollViewer: two bool overlay flags that only store a value,
 * and vertical and horizontal offset properties whose change callbacks scroll the viewer to the
 * new value. The offsets flow one way, from the attached value into the viewer. Scrolling by the
 * user does not write back, so a binding on them sees no change.
 */
using System.Windows;
using System.Windows.Controls;

namespace UI.AttachedProperties;

public static class ScrollViewerAttachedProperties
{
    public static readonly DependencyProperty OverlayVerticalScrollBarProperty =
        DependencyProperty.RegisterAttached("OverlayVerticalScrollBar", typeof(bool), typeof(ScrollViewerAttachedProperties),
            new FrameworkPropertyMetadata(false));

    public static readonly DependencyProperty OverlayHorizontalScrollBarProperty =
        DependencyProperty.RegisterAttached("OverlayHorizontalScrollBar", typeof(bool), typeof(ScrollViewerAttachedProperties),
            new FrameworkPropertyMetadata(false));

    /// <summary>
    /// The field name ends in Wrapper, but the property is registered as "VerticalOffset". A change
    /// callback runs only when the stored value changes. If it is 100, the user scrolls away, and
    /// 100 is set again, no scroll happens.
    /// </summary>
    public static readonly DependencyProperty VerticalOffsetWrapperProperty =
        DependencyProperty.RegisterAttached("VerticalOffset", typeof(double), typeof(ScrollViewerAttachedProperties),
            new UIPropertyMetadata(0.0, HandleVerticalOffsetChanged));

    /// <summary>
    /// Same pattern as the vertical offset but with an inline callback. Targets that are not a
    /// ScrollViewer make the as-cast null, so the scroll call is skipped.
    /// </summary>
    public static readonly DependencyProperty HorizontalOffsetWrapperProperty =
        DependencyProperty.RegisterAttached("HorizontalOffsetWrapper", typeof(double), typeof(ScrollViewerAttachedProperties),
            new UIPropertyMetadata(0.0, (d, e) => (d as ScrollViewer)?.ScrollToHorizontalOffset((double)e.NewValue)));

    public static bool GetOverlayVerticalScrollBar(UIElement target) => (bool)target.GetValue(OverlayVerticalScrollBarProperty);

    public static void SetOverlayVerticalScrollBar(UIElement target, bool value) =>
        target.SetValue(OverlayVerticalScrollBarProperty, value);

    public static bool GetOverlayHorizontalScrollBar(UIElement target) => (bool)target.GetValue(OverlayHorizontalScrollBarProperty);

    public static void SetOverlayHorizontalScrollBar(UIElement target, bool value) =>
        target.SetValue(OverlayHorizontalScrollBarProperty, value);

    /// <summary>
    /// Accessor names match the registered name "VerticalOffset". XAML attached syntax
    /// looks up Get/Set plus that registered name.
    /// </summary>
    public static double GetVerticalOffset(FrameworkElement target) => (double)target.GetValue(VerticalOffsetWrapperProperty);

    public static void SetVerticalOffset(FrameworkElement target, double value) => target.SetValue(VerticalOffsetWrapperProperty, value);

    private static void HandleVerticalOffsetChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        if (sender is ScrollViewer scrollViewer)
        {
            scrollViewer.ScrollToVerticalOffset((double)e.NewValue);
        }
    }
}
