/*
 * Forces the ItemsSource binding to re-read its source once the menu has loaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace UI.Controls;

public class MenuEx : Menu
{
    public MenuEx()
    {
        Loaded += HandleLoaded;
    }

    void HandleLoaded(object sender, RoutedEventArgs e)
    {
        BindingOperations.GetBindingExpression(this, ItemsSourceProperty).UpdateTarget();
    }
}
