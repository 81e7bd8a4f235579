/*
 * Finds the window that contains a control by walking its Parent chain upward; a null control or
 * one with no window ancestor gives null.
 */
using Avalonia.Controls;

namespace Runner.Extensions;

public static class WindowExtensions
{
    public static Window? GetParentWindow(this Control control)
    {
        var parent = control?.Parent;

        while (parent is not null)
        {
            if (parent is Window window)
            {
                return window;
            }
            
            parent = parent.Parent;
        }

        return null;
    }
}
