/*
 * Realizes and returns the TreeViewItem at the end of a path of items through a possibly
 * virtualized TreeView. Each level's container is found or generated before descending into it.
 * Non-public WPF members, reached by reflection, force containers into existence for items that
 * are not yet realized.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Studio.Project.Helpers
{
    internal static class TreeViewHelper
    {
        /// <summary>
        /// Both lookups may yield null, in which case GetItemsHost and EnsureGenerator silently do
        /// nothing and unrealized items cannot be generated.
        /// </summary>
        private static readonly PropertyInfo? ItemsHostPropertyInfo = typeof(ItemsControl).GetProperty("ItemsHost", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly MethodInfo? EnsureGeneratorMethodInfo = typeof(Panel).GetMethod("EnsureGenerator", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// The items run from a top-level item down to the target, one per level. An empty list
        /// returns null, and so does any item that is missing or whose container cannot be
        /// produced.
        /// </summary>
        internal static TreeViewItem? GenerateVirtualizedItem(TreeView treeView, IReadOnlyList<object> items)
        {
            ItemsControl current = treeView;

            TreeViewItem? container = null;

            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];

                container = current.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;

                if (container is null)
                {
                    // Applying the control's template and its ItemsPresenter's template creates
                    // the items panel. When no presenter named ItemsHost is found, a layout pass
                    // is forced instead.
                    current.ApplyTemplate();

                    var presenter = current.Template.FindName("ItemsHost", current) as ItemsPresenter;

                    if (presenter != null)
                    {
                        presenter.ApplyTemplate();
                    }
                    else
                    {
                        current.UpdateLayout();
                    }

                    if (GetItemsHost(current) is VirtualizingPanel panel)
                    {
                        EnsureGenerator(panel);

                        var index = current.Items.IndexOf(item);

                        if (index < 0)
                            return null;

                        // Scrolling the index into view makes the virtualizing panel generate that
                        // container, which ContainerFromIndex can then return.
                        panel.BringIndexIntoViewPublic(index);

                        container = current.ItemContainerGenerator.ContainerFromIndex(index) as TreeViewItem;
                    }
                }

                if (container is null)
                    return null;

                // Every level except the last is expanded so that its children get containers on
                // the next iteration.
                if (i < items.Count - 1)
                    container.IsExpanded = true;

                current = container;
            }

            return container;
        }

        private static Panel? GetItemsHost(ItemsControl itemsControl)
        {
            return ItemsHostPropertyInfo?.GetValue(itemsControl, null) as Panel;
        }

        private static void EnsureGenerator(Panel panel)
        {
            EnsureGeneratorMethodInfo?.Invoke(panel, null);
        }
    }
}
