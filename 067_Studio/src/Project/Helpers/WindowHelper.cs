/*
 * Creates Studio-styled windows: a resizable object-browser window that hosts the object explorer
 * view, and an empty dialog that must have an owner. Owner assignment decides whether a window is
 * centered on its owner or on the screen.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Studio.Project.Controls;
using Studio.ViewModels.ProjectScreen.Tools;
using Studio.Views.ProjectScreen.Tools;

namespace Studio.Project.Helpers
{
    internal static class WindowHelper
    {
        /// <summary>
        /// Returns a window that has not been shown. The initial size is 800 by 500 with a minimum
        /// of 300 by 200, and the owner is optional.
        /// </summary>
        internal static Window? CreateObjectBrowserWindow(ObjectExplorerViewModel viewModel, Window? owner = null)
        {
            var view = new ObjectExplorerView() { ViewModel = viewModel };
            var wnd = new Window()
            {
                Style = App.StudioWindowStyle,
                Background = Brushes.White,
                UseLayoutRounding = true,
                WindowState = WindowState.Normal,
                Width = 800,
                Height = 500,
                MinWidth = 300,
                MinHeight = 200,
                Content = view
            };

            // KeyDown bubbles up from focused children, so Enter pressed anywhere in the window
            // closes it unless a child marks the key as handled.
            wnd.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    if (s is Window wnd)
                        wnd.Close();
                }
            };

            SetOwner(wnd, owner);
            return wnd;
        }

        /// <summary>
        /// Throws ArgumentNullException for a null owner. The dialog has no content, and the caller
        /// is expected to set it.
        /// </summary>
        internal static Window CreateStyledDialog(Window owner)
        {
            var wnd = new Window()
            {
                Owner = owner ?? throw new ArgumentNullException(nameof(owner)),
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Style = App.StudioDialogStyle,
                Background = Brushes.White,
                UseLayoutRounding = true
            };

            return wnd;
        }

        /// <summary>
        /// With an owner, the child window is centered on it and owned by it. Without one, it is
        /// centered on the screen.
        /// </summary>
        private static void SetOwner(Window child, Window? owner)
        {
            if (owner != null)
            {
                child.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                child.Owner = owner!;
            }
            else
            {
                child.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }
    }
}
