// Stands in for AvalonDock.Controls.Extensions (Dirkster.AvalonDock): the visual-tree ancestor lookup Studio's views call.
using System.Windows;
using System.Windows.Media;

namespace AvalonDock.Controls
{
    public static class Extensions
    {
        /// <summary>The nearest ancestor of type T (visual tree, logical tree for non-visuals), or null.</summary>
        public static T FindVisualAncestor<T>(this DependencyObject dependencyObject) where T : class
        {
            var target = dependencyObject;
            do
            {
                target = target is Visual ? VisualTreeHelper.GetParent(target) : LogicalTreeHelper.GetParent(target);
            }
            while (target != null && target is not T);

            return target as T;
        }
    }
}
