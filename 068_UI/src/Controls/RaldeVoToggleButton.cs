/*
 * A toggle button that exposes icon geometry, icon style and corner radius for its template, and
 * keeps IsMouseDown true while a mouse button is pressed over it. LockToggle blocks the
 * check-state change that a click would make. The static constructor points the default style
 * lookup at this type, so the theme style for this class supplies the template that uses these
 * properties.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace UI.Controls;

/// <summary>
/// Represents a control that can be toggled between on and off
/// </summary>
public class RaldeVoToggleButton : System.Windows.Controls.Primitives.ToggleButton
{
    public static readonly DependencyProperty IconDataProperty = DependencyProperty.Register(nameof(IconData), typeof(Geometry), typeof(RaldeVoToggleButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
    public Geometry? IconData
    {
        get => (Geometry?)GetValue(IconDataProperty);
        set => SetValue(IconDataProperty, value);
    }

    public static readonly DependencyProperty IconStyleProperty = DependencyProperty.Register(nameof(IconStyle), typeof(Style), typeof(RaldeVoToggleButton), new FrameworkPropertyMetadata(null));
    public Style? IconStyle
    {
        get => (Style?)GetValue(IconStyleProperty);
        set => SetValue(IconStyleProperty, value);
    }

    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(RaldeVoToggleButton), new FrameworkPropertyMetadata(default(CornerRadius), FrameworkPropertyMetadataOptions.AffectsRender));
    public CornerRadius CornerRadius
    {
        get => (CornerRadius)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }

    public static readonly DependencyProperty IsMouseDownProperty = DependencyProperty.Register(nameof(IsMouseDown), typeof(bool), typeof(RaldeVoToggleButton), new FrameworkPropertyMetadata(false));
    public bool IsMouseDown
    {
        get => (bool)GetValue(IsMouseDownProperty);
        set => SetValue(IsMouseDownProperty, value);
    }

    public static readonly DependencyProperty RotateIconWhenCheckedProperty = DependencyProperty.Register(nameof(RotateIconWhenChecked), typeof(bool), typeof(RaldeVoToggleButton), new FrameworkPropertyMetadata(true));
    public bool RotateIconWhenChecked
    {
        get => (bool)GetValue(RotateIconWhenCheckedProperty);
        set => SetValue(RotateIconWhenCheckedProperty, value);
    }

    /// <summary>
    /// When true, OnToggle skips the base call, so a click leaves IsChecked unchanged. Setting
    /// IsChecked directly is not affected.
    /// </summary>
    public static readonly DependencyProperty LockToggleProperty = DependencyProperty.Register(nameof(LockToggle), typeof(bool), typeof(RaldeVoToggleButton), new UIPropertyMetadata(false));
    public bool LockToggle
    {
        get => (bool)GetValue(LockToggleProperty);
        set => SetValue(LockToggleProperty, value);
    }

    /// <summary>
    /// Makes WPF look up the theme style keyed by this type rather than the ToggleButton style.
    /// </summary>
    static RaldeVoToggleButton()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(RaldeVoToggleButton), new FrameworkPropertyMetadata(typeof(RaldeVoToggleButton)));
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // Handlers are attached each time a template is applied, so they are not active before the
        // first template is in place.
        PreviewMouseDown += HandlePreviewMouseDown;
        PreviewMouseUp += HandlePreviewMouseUp;
        MouseLeave += HandleMouseLeave;
    }
    
    protected override void OnToggle()
    {
        if (!LockToggle)
        {
            base.OnToggle();
        }
    }

    private void HandlePreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        SetValue(IsMouseDownProperty, true);
    }

    private void HandlePreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        SetValue(IsMouseDownProperty, false);
    }

    /// <summary>
    /// Leaving the button clears the pressed state, so it does not stay set when the button is
    /// released outside the control.
    /// </summary>
    private void HandleMouseLeave(object sender, MouseEventArgs e)
    {
        SetValue(IsMouseDownProperty, false);
    }
}
