/*
 * Picks the template for a row in the variable tree from the item's ItemType. Folder and Element
 * map to their own templates. Any other ItemType value, or any object that is not an
 * AbstractVariableTreeItem, falls back to the base selector.
 */
using Studio.Assistive.Variables;
using Studio.Assistive.Variables.Items;
using System.Windows;
using System.Windows.Controls;

namespace Studio.Project.Controls
{
    internal class VariableItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate FolderTemplate { get; set; }
        public DataTemplate ElementTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is AbstractVariableTreeItem treeItem)
            {
                switch (treeItem.ItemType)
                {
                    case VariableTreeItemType.Folder:
                        return FolderTemplate;
                    case VariableTreeItemType.Element:
                        return ElementTemplate;
                    default:
                        break;
                }
            }

            return base.SelectTemplate(item, container);
        }
    }
}
