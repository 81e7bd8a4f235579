/*
 * Hands mouse-wheel scrolling from an element to its nearest ScrollViewer ancestor. The preview
 * event is marked handled and a new MouseWheel event is raised on that ScrollViewer, so the
 * enclosing view scrolls. The wheel is left untouched when the element's parent
 * ExcelSheetSelectorView has its context-variables popup open.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using Studio.Views.ProjectScreen.Panels.StepProperties.Properties.Item;
using UI;

namespace Studio.Behaviors
{
    public sealed class ScrollOnMouseWheelBehavior : Behavior<UIElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            WeakEventManager<UIElement, MouseWheelEventArgs>
                .AddHandler(AssociatedObject, nameof(UIElement.PreviewMouseWheel), OnPreviewMouseWheel);
        }
        protected override void OnDetaching()
        {
            base.OnDetaching();

            WeakEventManager<UIElement, MouseWheelEventArgs>
                .RemoveHandler(AssociatedObject, nameof(UIElement.PreviewMouseWheel), OnPreviewMouseWheel);
        }
        private void OnPreviewMouseWheel(
            object? sender,
            MouseWheelEventArgs e
        )
        {
            if (sender is not UIElement associatedElement || e.Handled || IsExcelSheetVariablesPopup(associatedElement)) { return; }
            // Handled is set before the ancestor lookup, so with no ScrollViewer above, the wheel
            // is swallowed.
            e.Handled = true;
            if (associatedElement.FindVisualAncestor<ScrollViewer>() is not { } scrollViewer) { return; }
            // New args are built because the original preview event is already handled. Source
            // becomes the element.
            var arg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) { RoutedEvent = UIElement.MouseWheelEvent, Source = sender };
            scrollViewer.RaiseEvent(arg);
        }

        private static bool IsExcelSheetVariablesPopup(UIElement element)
        {
            if (element is FrameworkElement { Parent: ExcelSheetSelectorView excelSheetSelectorView })
                if (excelSheetSelectorView.ContextVariablesComboBoxPopup is { } excelSheetContextVariablesPopup)
                    return excelSheetContextVariablesPopup.IsOpen;
            return false;
        }
    }
}
