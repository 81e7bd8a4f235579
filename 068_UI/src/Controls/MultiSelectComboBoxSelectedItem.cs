/*
 * Displays one selected item with a template button that removes that item from whatever list is
 * assigned to SelectedItems.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace UI.Controls;

[TemplatePart(Name = UnselectButtonPartName, Type = typeof(RaldeVoButton))]
public class MultiSelectComboBoxSelectedItem : Control
{
    public static readonly DependencyProperty ItemProperty =
        DependencyProperty.Register(
            nameof(Item),
            typeof(object),
            typeof(MultiSelectComboBoxSelectedItem),
            new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty SelectedItemsProperty =
        DependencyProperty.Register(
            nameof(SelectedItems),
            typeof(IList<object>),
            typeof(MultiSelectComboBoxSelectedItem),
            new FrameworkPropertyMetadata(null));
    
    /// <summary>
    /// The template must contain a RaldeVoButton with this name. OnApplyTemplate casts it and
    /// attaches the click handler.
    /// </summary>
    private const string UnselectButtonPartName = "PART_UnselectButton";
    private RaldeVoButton _unselectButton;

    static MultiSelectComboBoxSelectedItem()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiSelectComboBoxSelectedItem), new FrameworkPropertyMetadata(typeof(MultiSelectComboBoxSelectedItem)));
    }

    public object Item
    {
        get { return GetValue(ItemProperty); }
        set { SetValue(ItemProperty, value); }
    }

    public IList<object> SelectedItems
    {
        get { return (IList<object>)GetValue(SelectedItemsProperty); }
        set { SetValue(SelectedItemsProperty, value); }
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        _unselectButton = ((RaldeVoButton)GetTemplateChild(UnselectButtonPartName));
        _unselectButton.Click += HandleUnselectButtonClick;
    }

    /// <summary>
    /// Removes the first entry equal to Item, and does nothing if no list is assigned. When the
    /// list is an observable collection, the removal raises its change notification so any control
    /// watching it can update.
    /// </summary>
    private void HandleUnselectButtonClick(object sender, RoutedEventArgs e)
    {
        SelectedItems?.Remove(Item);
    }
}
