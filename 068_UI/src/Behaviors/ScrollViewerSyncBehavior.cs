/*
 * Links a ScrollViewer to up to two partner viewers, one per axis. When the associated viewer
 * scrolls, its horizontal offset goes to HorizontalScrollViewer and its vertical offset goes to
 * VerticalScrollViewer. When a partner scrolls, its offset on that axis comes back into the
 * associated viewer. Changing a partner property moves the ScrollChanged handler from the old
 * viewer to the new one. A round trip stops once an offset is unchanged, because no change means
 * no further ScrollChanged.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace UI.Behaviors;

public sealed class ScrollViewerSyncBehavior : Behavior<ScrollViewer>
{
    public static readonly DependencyProperty HorizontalScrollViewerProperty =
        DependencyProperty.Register(nameof(HorizontalScrollViewer), typeof(ScrollViewer), typeof(ScrollViewerSyncBehavior),
            new PropertyMetadata(default(ScrollViewer), HorizontalScrollViewerPropertyChanged));

    public static readonly DependencyProperty VerticalScrollViewerProperty =
        DependencyProperty.Register(nameof(VerticalScrollViewer), typeof(ScrollViewer), typeof(ScrollViewerSyncBehavior),
            new PropertyMetadata(default(ScrollViewer), VerticalScrollViewerPropertyChanged));

    public ScrollViewer HorizontalScrollViewer
    {
        get => (ScrollViewer)GetValue(HorizontalScrollViewerProperty);
        set => SetValue(HorizontalScrollViewerProperty, value);
    }

    public ScrollViewer VerticalScrollViewer
    {
        get => (ScrollViewer)GetValue(VerticalScrollViewerProperty);
        set => SetValue(VerticalScrollViewerProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        // Subscribed only while attached; partner subscriptions are handled by the property
        // callbacks instead.
        AssociatedObject.ScrollChanged += AssociatedObject_ScrollChanged;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        AssociatedObject.ScrollChanged -= AssociatedObject_ScrollChanged;
    }

    private static void HorizontalScrollViewerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var behavior = d as ScrollViewerSyncBehavior;
        if (behavior is null)
        {
            return;
        }

        // Old and new values come from the event args, so the handler leaves the replaced viewer
        // before joining the new one. A null value on either side is skipped.
        if (e.OldValue is ScrollViewer oldValue)
        {
            oldValue.ScrollChanged -= behavior.HorizontalScrollViewer_ScrollChanged;
        }

        if (e.NewValue is ScrollViewer newValue)
        {
            newValue.ScrollChanged += behavior.HorizontalScrollViewer_ScrollChanged;
        }
    }

    private static void VerticalScrollViewerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var behavior = d as ScrollViewerSyncBehavior;
        if (behavior is null)
        {
            return;
        }

        if (e.OldValue is ScrollViewer oldValue)
        {
            oldValue.ScrollChanged -= behavior.VerticalScrollViewer_ScrollChanged;
        }

        if (e.NewValue is ScrollViewer newValue)
        {
            newValue.ScrollChanged += behavior.VerticalScrollViewer_ScrollChanged;
        }
    }

    private void HorizontalScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        if (AssociatedObject is null)
        {
            return;
        }

        if (AssociatedObject.Content is not FrameworkElement element)
        {
            return;
        }

        if (sender is not ScrollViewer scrollViewer)
        {
            return;
        }

        // Content width bounds the offset. Beyond it, the offset is pulled back to content width
        // minus viewer width. Example: partner offset 1200, content width 1000 and viewer width
        // 400 give 600.
        double offset = scrollViewer.HorizontalOffset;

        if (offset > element.ActualWidth)
        {
            offset = element.ActualWidth - AssociatedObject.ActualWidth;
        }

        AssociatedObject.ScrollToHorizontalOffset(offset);
    }

    private void VerticalScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        if (AssociatedObject is null)
        {
            return;
        }

        if (AssociatedObject.Content is not FrameworkElement element)
        {
            return;
        }

        if (sender is not ScrollViewer scrollViewer)
        {
            return;
        }

        double offset = scrollViewer.VerticalOffset;

        // Same bound on the vertical axis. With content height 800 and viewer height 300, a
        // partner offset of 900 becomes 500, while 700 passes through unchanged.
        if (offset > element.ActualHeight)
        {
            offset = element.ActualHeight - AssociatedObject.ActualHeight;
        }

        AssociatedObject.ScrollToVerticalOffset(offset);
    }

    private void AssociatedObject_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        // Null-conditional calls let either partner be absent, and each partner receives only its
        // own axis.
        HorizontalScrollViewer?.ScrollToHorizontalOffset(AssociatedObject.HorizontalOffset);
        VerticalScrollViewer?.ScrollToVerticalOffset(AssociatedObject.VerticalOffset);
    }
}
