/*
 * Lists the kinds of change a tree-items store can report.
 */
namespace UI.Controls.ScriptTreeView.GoToArrows.Enums
{
    internal enum TreeItemsStoreUpdateReason
    {
        ItemAdded,

        ItemRemoved,

        ItemDragAndDropped,

        ItemReplaced
    }
}
