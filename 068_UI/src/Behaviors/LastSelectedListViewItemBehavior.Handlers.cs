using System.Windows.Controls;
using UI.AttachedProperties;

namespace UI.Behaviors
{
    public sealed partial class LastSelectedListViewItemBehavior
    {
        /// <summary>
        /// Marks the container of the item selected last (the last of the newly added ones) and
        /// clears the mark on every other container.
        /// </summary>
        private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var last = e.AddedItems.Count > 0 ? e.AddedItems[e.AddedItems.Count - 1] : null;

            foreach (var item in AssociatedObject.Items)
            {
                if (AssociatedObject.ItemContainerGenerator.ContainerFromItem(item) is ListViewItem container)
                {
                    ListViewItemAttachedProperties.SetIsLastSelectedItem(container, last is not null && Equals(item, last));
                }
            }
        }
    }
}
