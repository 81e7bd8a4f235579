/*
 * Represents one node of a SAP GUI tree as a UI element, identified by the tree plus a node key.
 * Every operation goes back to the GuiTree with that key, so text, bounds, selection and
 * highlighting are all node-level calls on the tree. The node's children are one cell element per
 * tree column, built from the column names read at construction.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Activities.Desktop.Core.Sap.Extensions;
using Activities.SAP.Core;
using sapfewse;
namespace Activities.Desktop.Core.Sap
{
    public class SapGuiTreeNodeElement : SapGuiVComponentElement
    {
        private readonly GuiTree _guiTree;

        public SapGuiTreeNodeElement(GuiTree guiTree, string key)
            : base(guiTree)
        {
            _guiTree = guiTree ?? throw new ArgumentNullException(nameof(guiTree));

            // Column names are read only once, here. If the tree does not return a GuiCollection,
            // ColumnsName stays null and the node reports no children.
            if (_guiTree.GetColumnNames() is GuiCollection guiCollection)
            {
                ColumnsName = guiCollection.Cast<string>();
            }

            Key = key ?? throw new ArgumentNullException(nameof(key));
        }

        public string Key { get; }

        public IEnumerable<string> ColumnsName { get; }

        public override string Name => GetText();

        /// <summary>
        /// Only LeftClick (select) and DoubleClick act on the node. Any other click type only
        /// focuses the node, when asked, and then does nothing.
        /// </summary>
        public override void Click(MouseClickType clickType = MouseClickType.LeftClick, bool focusBeforeClick = true, int offsetX = 50, int offsetY = 50)
        {
            if (focusBeforeClick)
            {
                Focus();
            }

            switch (clickType)
            {
                case MouseClickType.LeftClick:
                    _guiTree.SelectNode(Key);
                    break;

                case MouseClickType.DoubleClick:
                    _guiTree.DoubleClickNode(Key);
                    break;
            }
        }

        /// <summary>
        /// The node offsets from GetNodeLeft and GetNodeTop are added to the tree's screen
        /// position. For example, ScreenLeft 200 plus a node left of 15 gives X 215.
        /// </summary>
        public override Rectangle GetRectangle()
        {
            return new Rectangle(
                _guiTree.ScreenLeft + _guiTree.GetNodeLeft(Key),
                _guiTree.ScreenTop + _guiTree.GetNodeTop(Key),
                _guiTree.GetNodeWidth(Key),
                _guiTree.GetNodeHeight(Key)
                );
        }

        public override string GetText()
        {
            return _guiTree.GetNodeTextByKey(Key);
        }

        /// <summary>
        /// The Key predicate tells apart nodes of the same tree, since they all share the tree's
        /// Id.
        /// </summary>
        public override string GetXPathToElement()
        {
            return $"/SapGuiElement[@Id='{Id}' and @Key='{Key}']";
        }

        /// <summary>
        /// Fire-and-forget: the method returns at once, turns the node's highlight on, and turns it
        /// off after the delay. With 0 the highlight is switched off almost immediately.
        /// </summary>
        public override void Highlight(int milliseconds = 0)
        {
            Task.Run(async () =>
            {
                _guiTree.Visualize(true, Key);
                await Task.Delay(milliseconds);
                _guiTree.Visualize(false, Key);
            });
        }

        /// <summary>
        /// Releases nothing: the tree's COM object is shared with the tree and its other nodes.
        /// </summary>
        public override void Dispose()
        {
        }

        public override List<UIElement> GetChildElements()
        {
            List<UIElement> uIElements = new List<UIElement>();

            if (ColumnsName == null)
                return uIElements;

            foreach (var columnName in ColumnsName)
            {
                SapGuiTreeCellElement sapGuiTreeCellContainer = new SapGuiTreeCellElement(_guiTree, Key, columnName);
                uIElements.Add(sapGuiTreeCellContainer);
            }

            return uIElements;
        }
    }
}
