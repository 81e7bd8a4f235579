using System.Windows;
using System.Windows.Controls;

namespace UI.Controls;

/// <summary>
/// Look-only control marking an error (its tooltip says which). Its appearance comes entirely from its default style.
/// </summary>
public class ErrorIcon : Control
{
    static ErrorIcon()
    {
        DefaultStyleKeyProperty.OverrideMetadata(
            typeof(ErrorIcon), new FrameworkPropertyMetadata(typeof(ErrorIcon)));
    }
}
