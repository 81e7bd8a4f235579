/*
 * Binds a dependency property of a WPF element to a named property of a plain source object, one
 * way, so the element follows the source but never writes back to it.
 */
using System.Windows;
using System.Windows.Data;

namespace UI.Controls.TableEditor.Core
{
    internal static class BindingHelper
    {
        internal static void Bind(object source, string sourceProperty, DependencyObject target, DependencyProperty targetProperty)
        {
            var binding = new Binding()
            {
                Source = source,
                Path = new PropertyPath(sourceProperty),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            BindingOperations.SetBinding(target, targetProperty, binding);
        }
    }
}
