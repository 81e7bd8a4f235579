/*
 * Supplies event handlers for a custom window template: caption buttons and the template icon
 * drive the standard SystemCommands for close, minimize, maximize or restore and the system menu,
 * acting on the Window found as the element's templated parent. When the window loads it
 * subscribes to state changes, pads the PART_Container border while maximized, and runs FixLayout
 * to re-center the window after its first layout pass.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace UI.Styles.Windows;

/// <summary>
/// The <see cref="StudioWindowStyle"/> class.
/// </summary>
public partial class StudioWindowStyle
{
    #region Static methods

    /// <summary>
    /// Fixes the layout.
    /// </summary>
    /// <param name="window">The window.</param>
    private static void FixLayout(Window window)
    {
        // Captured by both local handlers: the size measured at source initialization, and a flag
        // set once that measurement exists.
        double widthBeforeFix = 0;
        double heightBeforeFix = 0;
        bool arrangeRequired = false;

        void OnSourceInitialized(object? sender, EventArgs e)
        {
            widthBeforeFix = window.ActualWidth;
            heightBeforeFix = window.ActualHeight;
            window.InvalidateMeasure();
            arrangeRequired = true;
            window.SourceInitialized -= OnSourceInitialized;
        }

        void OnLayoutUpdated(object? sender, EventArgs e)
        {
            if (arrangeRequired)
            {
                // Shifts by half the size change so the center stays put; width 800 before and
                // 1000 after moves Left by -100. The handler then detaches, so the correction runs
                // once.
                window.Left += (widthBeforeFix - window.ActualWidth) * 0.5;
                window.Top += (heightBeforeFix - window.ActualHeight) * 0.5;
                window.LayoutUpdated -= OnLayoutUpdated;
            }
        }

        // If the native window already exists, the source initialization step runs at once;
        // otherwise it waits for SourceInitialized. arrangeRequired keeps LayoutUpdated
        // from moving anything until that step has run.
        if (PresentationSource.FromVisual(window) != null)
        {
            OnSourceInitialized(window, EventArgs.Empty);
        }
        else
        {
            window.SourceInitialized += OnSourceInitialized;
        }

        window.LayoutUpdated += OnLayoutUpdated;
    }
    #endregion

    #region Private methods

    private void IconMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Only a double-click on the icon closes the window.
        if (e.ClickCount > 1)
        {
            sender.ForWindowFromTemplate(w => SystemCommands.CloseWindow(w));
        }
    }

    private void IconMouseUp(object sender, MouseButtonEventArgs e)
    {
        var icon = (FrameworkElement)sender;

        // Anchors the system menu at the icon's bottom-center, converted to screen coordinates.
        Point iconPositionOnScreen = icon.PointToScreen(new Point(icon.ActualWidth / 2.0, icon.ActualHeight));
        sender.ForWindowFromTemplate(w => SystemCommands.ShowSystemMenu(w, iconPositionOnScreen));
    }

    private void WindowLoaded(object sender, RoutedEventArgs e)
    {
        var window = (Window)sender;
        window.StateChanged += WindowStateChanged;

        // Called directly so a window already maximized at load gets the right padding.
        WindowStateChanged(sender, EventArgs.Empty);
        FixLayout(window);
    }

    private void WindowStateChanged(object? sender, EventArgs e)
    {
        var window = (Window)sender!;
        var border = (Border)window.Template.FindName("PART_Container", window);

        if (window.WindowState == WindowState.Maximized)
        {
            border.Padding = new Thickness(7, 7, 7, 5);
        }
        else
        {
            border.Padding = new Thickness(0);
        }
    }

    private void CloseButtonClick(object sender, RoutedEventArgs e)
    {
        sender.ForWindowFromTemplate(w => SystemCommands.CloseWindow(w));
    }

    private void MinButtonClick(object sender, RoutedEventArgs e)
    {
        sender.ForWindowFromTemplate(w => SystemCommands.MinimizeWindow(w));
    }

    private void MaxButtonClick(object sender, RoutedEventArgs e)
    {
        sender.ForWindowFromTemplate(
            w =>
            {
                // Toggles: restore when maximized, otherwise maximize.
                if (w.WindowState == WindowState.Maximized)
                {
                    SystemCommands.RestoreWindow(w);
                    return;
                }

                SystemCommands.MaximizeWindow(w);
            });
    }
    #endregion
}
