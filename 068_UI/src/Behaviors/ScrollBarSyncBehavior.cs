/*
 * Drives a standalone ScrollBar from a ScrollViewer and back. The bar's Maximum and ViewportSize
 * are bound one-way to the viewer's scrollable extent and viewport along the bar's orientation.
 * The viewer's ScrollChanged copies its offset into the bar's Value, and the bar's Scroll event
 * scrolls the viewer. Attaching and setting ScrollViewer both rerun the same unsubscribe,
 * subscribe and rebind sequence, so either order of setup works.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Microsoft.Xaml.Behaviors;

namespace UI.Behaviors;

public sealed class ScrollBarSyncBehavior : Behavior<ScrollBar>
{
    public static readonly DependencyProperty ScrollViewerProperty =
        DependencyProperty.Register(nameof(ScrollViewer), typeof(ScrollViewer), typeof(ScrollBarSyncBehavior),
            new PropertyMetadata(default(ScrollBar), ScrollViewerPropertyChanged));

    public ScrollViewer ScrollViewer
    {
        get => (ScrollViewer)GetValue(ScrollViewerProperty);
        set => SetValue(ScrollViewerProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        // Fixed step sizes for page clicks and arrow clicks, in the same units as the viewer's
        // offsets.
        AssociatedObject.Minimum = 0;
        AssociatedObject.LargeChange = 242;
        AssociatedObject.SmallChange = 16;

        // Removing first keeps exactly one handler per event, even when ScrollViewer was set and
        // subscribed before attaching.
        UnsubscribeFromEvents();
        SubscribeToEvents();

        UpdateBindings();
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        UnsubscribeFromEvents();
    }

    private static void ScrollViewerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var behavior = d as ScrollBarSyncBehavior;
        if (behavior is null)
        {
            return;
        }

        behavior.UnsubscribeFromEvents();
        behavior.SubscribeToEvents();

        behavior.UpdateBindings();
    }


    /// <summary>
    /// Returns early until both the viewer and the bar exist, so whichever arrives second triggers
    /// the binding. Example: content 1000 high in a 300 high viewport gives ScrollableHeight 700.
    /// Maximum then becomes 700 and ViewportSize 300, so the thumb takes 300/1000 of the track.
    /// </summary>
    private void UpdateBindings()
    {
        if (ScrollViewer is null)
        {
            return;
        }

        if (AssociatedObject is null)
        {
            return;
        }

        if (AssociatedObject.Orientation == Orientation.Horizontal)
        {
            AssociatedObject.SetBinding(RangeBase.MaximumProperty, new Binding(nameof(ScrollViewer.ScrollableWidth))
            {
                Source = ScrollViewer,
                Mode = BindingMode.OneWay,
            });
            AssociatedObject.SetBinding(ScrollBar.ViewportSizeProperty,
                new Binding(nameof(ScrollViewer.ViewportWidth))
                {
                    Source = ScrollViewer,
                    Mode = BindingMode.OneWay,
                });
        }
        else
        {
            AssociatedObject.SetBinding(RangeBase.MaximumProperty, new Binding(nameof(ScrollViewer.ScrollableHeight))
            {
                Source = ScrollViewer,
                Mode = BindingMode.OneWay,
            });
            AssociatedObject.SetBinding(ScrollBar.ViewportSizeProperty,
                new Binding(nameof(ScrollViewer.ViewportHeight))
                {
                    Source = ScrollViewer,
                    Mode = BindingMode.OneWay,
                });
        }
    }

    private void UnsubscribeFromEvents()
    {
        if (ScrollViewer is not null)
        {
            ScrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
        }

        if (AssociatedObject is not null)
        {
            AssociatedObject.Scroll -= ScrollBar_ScrollChanged;
        }
    }

    private void SubscribeToEvents()
    {
        if (ScrollViewer is not null)
        {
            ScrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
        }

        if (AssociatedObject is not null)
        {
            AssociatedObject.Scroll += ScrollBar_ScrollChanged;
        }
    }

    /// <summary>
    /// Copies the viewer offset onto the bar's Value. Setting Value from code does not raise
    /// Scroll, so this does not bounce back into the viewer.
    /// </summary>
    private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        if (AssociatedObject.Orientation == Orientation.Horizontal)
        {
            AssociatedObject.Value = ScrollViewer.HorizontalOffset;
        }
        else
        {
            AssociatedObject.Value = ScrollViewer.VerticalOffset;
        }
    }

    /// <summary>
    /// Applies the bar position the user chose. Because Maximum mirrors the scrollable extent, bar
    /// positions map one to one onto viewer offsets.
    /// </summary>
    private void ScrollBar_ScrollChanged(object sender, ScrollEventArgs e)
    {
        if (AssociatedObject.Orientation == Orientation.Horizontal)
        {
            ScrollViewer.ScrollToHorizontalOffset(e.NewValue);
        }
        else
        {
            ScrollViewer.ScrollToVerticalOffset(e.NewValue);
        }
    }
}
