using System.Windows;
using System.Windows.Controls;

namespace UI;

/// <summary>
/// Lookups by name in the logical tree and in a control's template, and the typed owner window.
/// </summary>
public static partial class Extensions
{
    public static T GetWindow<T>(this DependencyObject obj) where T : Window => (T)Window.GetWindow(obj);

    /// <summary>
    /// The element of that name in the logical tree under obj (depth first), or null.
    /// </summary>
    public static DependencyObject? FindLogicalChild(this DependencyObject obj, string name)
    {
        foreach (var child in LogicalTreeHelper.GetChildren(obj).OfType<DependencyObject>())
        {
            if (child is FrameworkElement { Name: var childName } && childName == name)
            {
                return child;
            }

            if (child.FindLogicalChild(name) is { } found)
            {
                return found;
            }
        }

        return null;
    }

    /// <summary>
    /// The named part of the control's template (the template is applied first), or null.
    /// </summary>
    public static object? FindTemplateElement(this Control control, string name)
    {
        control.ApplyTemplate();
        return control.Template?.FindName(name, control);
    }

    /// <summary>
    /// Focuses the text box and puts the caret after its text.
    /// </summary>
    public static void FocusAndMoveCaret(this TextBox textBox)
    {
        textBox.Focus();
        textBox.CaretIndex = textBox.Text.Length;
    }
}
