/*
 * Registers a bool attached property, false by default, that any element can carry. Nothing here
 * reacts to changes, so its effect depends entirely on whatever reads it.
 */
using System.Windows;

namespace UI.AttachedProperties;

public static class ListViewItemAttachedProperties
{
    public static readonly DependencyProperty IsLastSelectedItemProperty =
        DependencyProperty.RegisterAttached("IsLastSelectedItem", typeof(bool), typeof(ListViewItemAttachedProperties), new PropertyMetadata(false));

    public static bool GetIsLastSelectedItem(DependencyObject target) => (bool)target.GetValue(IsLastSelectedItemProperty);

    public static void SetIsLastSelectedItem(DependencyObject target, bool value) => target.SetValue(IsLastSelectedItemProperty, value);
}
