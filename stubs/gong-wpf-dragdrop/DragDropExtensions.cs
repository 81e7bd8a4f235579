// Stand-in for gong-wpf-dragdrop's GongSolutions.Wpf.DragDrop.Utilities.DragDropExtensions (the member Studio calls).
using System.Windows;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop.Utilities
{
    public static class DragDropExtensions
    {
        /// <summary>
        /// Whether the drop position (relative to relativeToElement) falls inside the element's bounds.
        /// </summary>
        public static bool DirectlyOverElement(this Point dropPosition, UIElement element, UIElement relativeToElement)
        {
            if (element is null || relativeToElement is null)
                return false;

            var origin = element.TranslatePoint(new Point(0, 0), relativeToElement);
            var position = new Point(dropPosition.X - origin.X, dropPosition.Y - origin.Y);
            return VisualTreeHelper.GetDescendantBounds(element).Contains(position);
        }
    }
}
