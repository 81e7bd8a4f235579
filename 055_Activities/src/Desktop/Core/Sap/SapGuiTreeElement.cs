/*
 * Presents an SAP GUI tree as an element whose children are one node element per node key.
 */
using Activities.Desktop.Core.Sap.Extensions;
using sapfewse;

namespace Activities.Desktop.Core.Sap;

public class SapGuiTreeElement : SapGuiVComponentElement
{
    private readonly GuiTree _guiTree;

    public SapGuiTreeElement(GuiTree guiTree) : base(guiTree)
    {
        _guiTree = guiTree ?? throw new ArgumentNullException(nameof(guiTree));
    }

    public override List<UIElement> GetChildElements()
    {
        var childElements = new List<UIElement>();
        // Keys come from the whole tree, not only top-level nodes, and an empty list is returned
        // when no key collection is available.
        if (_guiTree.GetAllNodeKeys() is GuiCollection allNodekeys)
        {
            foreach (string nodeKey in allNodekeys)
            {
                var sapGuiTreeNodeElement = new SapGuiTreeNodeElement(_guiTree, nodeKey);
                childElements.Add(sapGuiTreeNodeElement);
            }
        }

        return childElements;
    }
}
