using System.Windows;
using System.Windows.Interop;

namespace UI.Styles.Windows;

/// <summary>
/// The local extensions.
/// </summary>
internal static class LocalExtensions
{
    /// <summary>
    /// Runs the action for the window whose template holds the element.
    /// </summary>
    /// <param name="templateFrameworkElement">The template framework element.</param>
    /// <param name="action">The action.</param>
    public static void ForWindowFromTemplate(
        this object templateFrameworkElement,
        Action<Window> action)
    {
        // The cast throws InvalidCastException if the sender is not a FrameworkElement; when the
        // element was not created by a Window template, the action is silently skipped.
        if (((FrameworkElement)templateFrameworkElement).TemplatedParent is Window window)
        {
            action(window);
        }
    }

    /// <summary>
    /// Gets the window handle.
    /// </summary>
    /// <param name="window">The window.</param>
    /// <returns>The <see cref="IntPtr"/>.</returns>
    public static IntPtr GetWindowHandle(this Window window)
    {
        // The handle is IntPtr.Zero until the window's native source exists, that is before
        // SourceInitialized.
        return new WindowInteropHelper(window).Handle;
    }
}
