using System.Windows;
using System.Windows.Controls;

namespace UI.Controls;

/// <summary>
/// The side menu: a list of HamburgerMenuItem entries. SidebarVisibility hides or shows the entries' bar (its default
/// style binds the items' host to it).
/// </summary>
public class HamburgerMenu : ListBox
{
    public static readonly DependencyProperty SidebarVisibilityProperty = DependencyProperty.Register(
        nameof(SidebarVisibility), typeof(Visibility), typeof(HamburgerMenu), new PropertyMetadata(Visibility.Visible));

    static HamburgerMenu()
    {
        DefaultStyleKeyProperty.OverrideMetadata(
            typeof(HamburgerMenu), new FrameworkPropertyMetadata(typeof(HamburgerMenu)));
    }

    public Visibility SidebarVisibility
    {
        get => (Visibility)GetValue(SidebarVisibilityProperty);
        set => SetValue(SidebarVisibilityProperty, value);
    }

    protected override bool IsItemItsOwnContainerOverride(object item) => item is HamburgerMenuItem;

    protected override DependencyObject GetContainerForItemOverride() => new HamburgerMenuItem();
}
