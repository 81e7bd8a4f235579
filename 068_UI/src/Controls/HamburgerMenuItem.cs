/*
 * Defines a list-box item for a hamburger-style menu that holds icon geometry, icon padding, an
 * icon brush, a command with its target, and open and separator flags as dependency properties for
 * its default style to use. The icon brush follows the item's Foreground. Whenever Foreground
 * changes, the icon brush is coerced again, and coercion replaces a null icon brush with the
 * current Foreground.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shell;

namespace UI.Controls;

public class HamburgerMenuItem : ListBoxItem
{
    /// <summary>
    /// The default is null, so until a brush is set the coerced value is the item's Foreground. For
    /// example, with Foreground red and nothing set here, IconForeground reads red, while an
    /// explicit blue stays blue.
    /// </summary>
    public static readonly DependencyProperty IconForegroundProperty =
            DependencyProperty.Register(nameof(IconForeground),
                typeof(Brush),
                typeof(HamburgerMenuItem),
                new FrameworkPropertyMetadata(new PropertyChangedCallback((a, b) => { }),
                    CoerceIconForeground));

    public static readonly DependencyProperty IconDataProperty =
            DependencyProperty.Register(nameof(IconData),
                typeof(Geometry),
                typeof(HamburgerMenuItem),
                new PropertyMetadata());
    /// <summary>
    /// Defaults to a uniform 4 on every side.
    /// </summary>
    public static readonly DependencyProperty IconPaddingProperty =
            DependencyProperty.Register(nameof(IconPadding),
                typeof(Thickness),
                typeof(HamburgerMenuItem),
                new PropertyMetadata(new Thickness(4)));
    public static readonly DependencyProperty SelectionCommandProperty =
            DependencyProperty.Register(nameof(SelectionCommand),
            typeof(ICommand),
            typeof(HamburgerMenuItem),
            new PropertyMetadata());
    public static readonly DependencyProperty SelectionCommandTargetProperty =
            DependencyProperty.Register(nameof(SelectionCommandTarget),
            typeof(IInputElement),
            typeof(HamburgerMenuItem),
            new PropertyMetadata());
    /// <summary>
    /// Defaults to true, unlike the separator flag below, which defaults to false.
    /// </summary>
    public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(HamburgerMenuItem), new PropertyMetadata(true));
    public static readonly DependencyProperty IsSeparatorVisibleProperty = DependencyProperty.Register(nameof(IsSeparatorVisible), typeof(bool), typeof(HamburgerMenuItem), new PropertyMetadata(false));

    static HamburgerMenuItem()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(HamburgerMenuItem),
                new FrameworkPropertyMetadata(typeof(HamburgerMenuItem)));

        // Adds a change callback to the inherited Foreground so an unset icon brush follows later
        // Foreground changes instead of keeping the brush it was first coerced to.
        ForegroundProperty.OverrideMetadata(typeof(HamburgerMenuItem),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(OnForegroundChanged)));
    }

    private static void OnForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        d.CoerceValue(IconForegroundProperty);
    }

    /// <summary>
    /// Runs on every evaluation of IconForeground, including the coercion triggered from
    /// OnForegroundChanged. A non-null value passes through unchanged, and a null one is replaced
    /// by the current Foreground.
    /// </summary>
    private static object CoerceIconForeground(DependencyObject d, object value)
    {
        var item = (HamburgerMenuItem)d;
        return value ?? item.Foreground;
    }

    public Brush IconForeground
    {
        get { return (Brush)GetValue(IconForegroundProperty); }
        set { SetValue(IconForegroundProperty, value); }
    }

    public Geometry IconData
    {
        get { return (Geometry)GetValue(IconDataProperty); }
        set { SetValue(IconDataProperty, value); }
    }

    public Thickness IconPadding
    {
        get { return (Thickness)GetValue(IconPaddingProperty); }
        set { SetValue(IconPaddingProperty, value); }
    }

    public ICommand SelectionCommand
    {
        get { return (ICommand)GetValue(SelectionCommandProperty); }
        set { SetValue(SelectionCommandProperty, value); }
    }

    public IInputElement SelectionCommandTarget
    {
        get { return (IInputElement)GetValue(SelectionCommandTargetProperty); }
        set { SetValue(SelectionCommandTargetProperty, value); }
    }
    public bool IsOpen
    {
        get { return (bool)GetValue(IsOpenProperty); }
        set { SetValue(IsOpenProperty, value); }
    }
    public bool IsSeparatorVisible
    {
        get { return (bool)GetValue(IsSeparatorVisibleProperty); }
        set { SetValue(IsSeparatorVisibleProperty, value); }
    }
}
