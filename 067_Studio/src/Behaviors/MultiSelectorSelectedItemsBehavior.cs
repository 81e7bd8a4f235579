/*
 * Mirrors a MultiSelector's selection into a bound IList. The SelectionChanged handler is
 * subscribed weakly on attach and removed on detach. Each change adds the newly selected items to
 * the list and removes the deselected ones. Edits to the list never reach the control, and only
 * changes are applied: items already in the list stay until the control deselects them.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;

namespace Studio.Behaviors;

public class MultiSelectorSelectedItemsBehavior : Behavior<MultiSelector>
{
    /// <summary>
    /// The property binds two-way by default, so a view-model list binds without stating the mode.
    /// </summary>
    public static readonly DependencyProperty SelectedItemsProperty =
        DependencyProperty.Register("SelectedItems", typeof(IList), typeof(MultiSelectorSelectedItemsBehavior),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
        );

    public IList SelectedItems
    {
        get => (IList)GetValue(MultiSelectorSelectedItemsBehavior.SelectedItemsProperty);
        set => SetValue(MultiSelectorSelectedItemsBehavior.SelectedItemsProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        WeakEventManager<MultiSelector, SelectionChangedEventArgs>
            .AddHandler(AssociatedObject, "SelectionChanged", SelectionChangedHandler);
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        WeakEventManager<MultiSelector, SelectionChangedEventArgs>
            .RemoveHandler(AssociatedObject, "SelectionChanged", SelectionChangedHandler);
    }

    private void SelectionChangedHandler(
        object? sender,
        SelectionChangedEventArgs e
    )
    {
        // With no list bound, changes are dropped rather than kept, so a list bound later lacks
        // the current selection.
        if (SelectedItems == null) return;

        if (e.AddedItems != null)
        {
            foreach (object item in e.AddedItems)
            {
                try
                {
                    // An ArgumentException from a list that rejects the item is swallowed so the
                    // remaining items are still processed.
                    SelectedItems.Add(item);
                }
                catch (ArgumentException)
                {
                }
            }
        }

        if (e.RemovedItems != null)
        {
            foreach (object item in e.RemovedItems)
            {
                try
                {
                    SelectedItems.Remove(item);
                }
                catch (ArgumentException)
                {
                }
            }
        }
    }
}
