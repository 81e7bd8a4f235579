/*
 * Resizes an element's height as a Thumb is dragged. Each drag step subtracts the vertical change
 * from the element's current rendered height.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;

namespace UI.Behaviors;

public sealed class ThumbDragToElementHeightBindBehavior : Behavior<Thumb>
{
    public static readonly DependencyProperty ElementToBindProperty =
        DependencyProperty.Register(nameof(ElementToBind), typeof(FrameworkElement), typeof(ThumbDragToElementHeightBindBehavior));

    public FrameworkElement ElementToBind
    {
        get => (FrameworkElement)GetValue(ElementToBindProperty);
        set => SetValue(ElementToBindProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        AssociatedObject.DragDelta += AssociatedObject_DragDelta;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        AssociatedObject.DragDelta -= AssociatedObject_DragDelta;
    }

    private void AssociatedObject_DragDelta(object sender, DragDeltaEventArgs e)
    {
        if (ElementToBind is null)
        {
            return;
        }

        // Dragging up gives a negative change and grows the element: a height of 200 and a change
        // of -30 give 230. Results of zero or less are ignored.
        double newHeight = ElementToBind.ActualHeight - e.VerticalChange;
        if (newHeight > 0)
        {
            ElementToBind.Height = newHeight;
        }
    }
}
