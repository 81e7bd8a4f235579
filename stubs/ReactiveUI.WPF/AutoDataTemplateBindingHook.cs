// Stands in for ReactiveUI.WPF's AutoDataTemplateBindingHook: an ItemsControl whose ItemsSource is bound and
// that has no item template shows each item through a ViewModelViewHost (the item's view from the locator);
// a TabControl shows it as the selected tab's content.
using System.Windows;
using System.Windows.Controls;

namespace ReactiveUI
{
    public class AutoDataTemplateBindingHook : IPropertyBindingHook
    {
        public static Lazy<DataTemplate> DefaultItemTemplate { get; } = new(() =>
        {
            var host = new FrameworkElementFactory(typeof(ViewModelViewHost));
            host.SetBinding(ViewModelViewHost.ViewModelProperty, new System.Windows.Data.Binding { Mode = System.Windows.Data.BindingMode.OneWay });
            host.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);
            host.SetValue(Control.VerticalContentAlignmentProperty, VerticalAlignment.Stretch);
            host.SetValue(Control.IsTabStopProperty, false);
            var template = new DataTemplate { VisualTree = host };
            template.Seal();
            return template;
        });

        public bool ExecuteHook(object? source, object target, Func<IObservedChange<object, object>[]> getCurrentViewModelProperties, Func<IObservedChange<object, object>[]> getCurrentViewProperties, BindingDirection direction)
        {
            var viewProperty = getCurrentViewProperties().LastOrDefault();
            if (viewProperty?.Sender is ItemsControl itemsControl && viewProperty.GetPropertyName() == nameof(ItemsControl.ItemsSource)
                && string.IsNullOrEmpty(itemsControl.DisplayMemberPath) && itemsControl.ItemTemplate is null && itemsControl.ItemTemplateSelector is null)
            {
                // A tab control shows each item's view as the selected tab's content.
                if (itemsControl is TabControl tabControl)
                    tabControl.ContentTemplate ??= DefaultItemTemplate.Value;
                else
                    itemsControl.ItemTemplate = DefaultItemTemplate.Value;
            }

            return true;
        }
    }
}
