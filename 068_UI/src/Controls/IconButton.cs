/*
 * Declares an attached string property, TechnicalInfo, that any element can carry, and a toggle
 * button whose default style is looked up by its own type. The button only stores values for its
 * template to use: a hover background, a corner radius, a style for the icon path, and the icon
 * border's size and margin.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace UI.Controls;
/// <summary>
/// Get and Set follow the attached-property accessor pattern, which lets XAML set TechnicalInfo on
/// any element. No default is registered, so it reads null until set.
/// </summary>
public static class MessageBoxAttachedValues
{
    public static readonly DependencyProperty TechnicalInfoProperty = DependencyProperty.RegisterAttached(
        "TechnicalInfo", typeof(string), typeof(MessageBoxAttachedValues));

    public static void SetTechnicalInfo(DependencyObject element, string value)
    {
        element.SetValue(TechnicalInfoProperty, value);
    }
    public static string GetTechnicalInfo(DependencyObject element)
    {
        return (string)element.GetValue(TechnicalInfoProperty);
    }
}
/// <summary>
/// Deriving from ToggleButton gives the button a checked state that flips on each click, in
/// addition to the properties below.
/// </summary>
public sealed class IconButton : System.Windows.Controls.Primitives.ToggleButton
{

    /// <summary>
    /// Null by default, so no hover brush exists unless a style or caller sets one.
    /// </summary>
    public static readonly DependencyProperty MouseOverBackgroundProperty = DependencyProperty.Register(
        "MouseOverBackground", typeof(Brush), typeof(IconButton), new UIPropertyMetadata(null));

    /// <summary>
    /// The default is a CornerRadius of zero, which gives
    /// zero radius on every corner.
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
        "CornerRadius", typeof(CornerRadius), typeof(IconButton), new UIPropertyMetadata(new CornerRadius(0)));

    public static readonly DependencyProperty IconPathStyleProperty = DependencyProperty.Register(
        "IconPathStyle", typeof(Style), typeof(IconButton), new UIPropertyMetadata(null));

    /// <summary>
    /// Width and height default to NaN, which WPF layout treats as automatic size wherever the
    /// template binds them to Width or Height.
    /// </summary>
    public static readonly DependencyProperty IconBorderWidthProperty = DependencyProperty.Register(
        "IconBorderWidth", typeof(double), typeof(IconButton), new UIPropertyMetadata(double.NaN));

    public static readonly DependencyProperty IconBorderHeightProperty = DependencyProperty.Register(
        "IconBorderHeight", typeof(double), typeof(IconButton), new UIPropertyMetadata(double.NaN));

    public static readonly DependencyProperty IconBorderMarginProperty = DependencyProperty.Register(
     "IconBorderMargin", typeof(Thickness), typeof(IconButton), new UIPropertyMetadata(new Thickness(0)));

    public Brush MouseOverBackground
    {
        get { return (Brush)GetValue(MouseOverBackgroundProperty); }
        set { SetValue(MouseOverBackgroundProperty, value); }
    }

    public CornerRadius CornerRadius
    {
        get { return (CornerRadius)GetValue(CornerRadiusProperty); }
        set { SetValue(CornerRadiusProperty, value); }
    }

    public Style IconPathStyle
    {
        get { return (Style)GetValue(IconPathStyleProperty); }
        set { SetValue(IconPathStyleProperty, value); }
    }

    public double IconBorderWidth
    {
        get { return (double)GetValue(IconBorderWidthProperty); }
        set { SetValue(IconBorderWidthProperty, value); }
    }
    public double IconBorderHeight
    {
        get { return (double)GetValue(IconBorderHeightProperty); }
        set { SetValue(IconBorderHeightProperty, value); }
    }

    public Thickness IconBorderMargin
    {
        get { return (Thickness)GetValue(IconBorderMarginProperty); }
        set { SetValue(IconBorderMarginProperty, value); }
    }

    /// <summary>
    /// Without this override the control would use the ToggleButton style instead of the one keyed
    /// to IconButton.
    /// </summary>
    static IconButton()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(IconButton), new FrameworkPropertyMetadata(typeof(IconButton)));
    }
}
