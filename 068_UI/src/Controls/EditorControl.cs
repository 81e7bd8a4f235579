using System.Windows;
using System.Windows.Controls;

namespace UI.Controls;

/// <summary>
/// Base of the value editors shown as a dialog's content; they close their window through GetWindow.
/// </summary>
public class EditorControl : UserControl
{
    /// <summary>The window hosting the element (null when it is not in one).</summary>
    protected static Window GetWindow(DependencyObject element) => Window.GetWindow(element);
}
