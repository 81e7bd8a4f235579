/*
 * Represents one cell of an SAP GUI tree, addressed by node key and column name on the tree it
 * shares with other cells. Every operation passes that pair to the tree's item methods. Name
 * returns the cell text. The XPath adds the key and column to the component Id, so the cell can be
 * located again.
 */
using Activities.Desktop.Core;
using Activities.Desktop.Core.Sap;
using sapfewse;
using System;
using System.Drawing;
using System.Threading.Tasks;

namespace Activities.SAP.Core
{
    public class SapGuiTreeCellElement : SapGuiVComponentElement
    {
        private readonly GuiTree _guiTree;

        public SapGuiTreeCellElement(GuiTree guiTree, string key, string columnName)
            : base(guiTree)
        {
            // All three arguments are required, so a null fails at construction rather than at
            // first use.
            _guiTree = guiTree ?? throw new ArgumentNullException(nameof(guiTree));
            ColumnName = columnName ?? throw new ArgumentNullException(nameof(columnName));
            Key = key ?? throw new ArgumentNullException(nameof(key));
        }

        public string Key { get; }

        public string ColumnName { get; }

        public override string Name
        {
            get
            {
                return GetText();
            }
        }

        public override void Click(MouseClickType clickType = MouseClickType.LeftClick, bool focusBeforeClick = true, int offsetX = 50, int offsetY = 50)
        {
            if (focusBeforeClick)
            {
                Focus();
            }

            // Only left click and double click act; any other click type returns after the
            // optional focus.
            switch (clickType)
            {
                case MouseClickType.LeftClick:
                    _guiTree.SelectItem(Key, ColumnName);
                    break;
                case MouseClickType.DoubleClick:
                    _guiTree.DoubleClickItem(Key, ColumnName);
                    break;
            }
        }

        public override Rectangle GetRectangle()
        {
            // Item offsets are relative to the tree, so they are added to its screen position:
            // ScreenLeft 200 plus an item left of 30 gives X 230.
            return new Rectangle(_guiTree.ScreenLeft + _guiTree.GetItemLeft(Key, ColumnName),
                                _guiTree.ScreenTop + _guiTree.GetItemTop(Key, ColumnName),
                                _guiTree.GetItemWidth(Key, ColumnName),
                                _guiTree.GetItemHeight(Key, ColumnName));
        }

        public override string GetText()
        {
            return _guiTree.GetItemText(Key, ColumnName);
        }

        public override string GetXPathToElement()
        {
            return $"/SapGuiElement[@Id='{Id}' and @Key='{Key}' and @ColumnName='{ColumnName}']";
        }

        public override void Highlight(int milliseconds = 0)
        {
            // Runs in the background and returns at once. The cell, named to Visualize as "key,
            // column", is turned on and then off after the given milliseconds; with the default 0
            // it is turned off immediately.
            _ = Task.Run(async () =>
            {
                _guiTree.Visualize(true, Key + ", " + ColumnName);
                await Task.Delay(milliseconds);
                _guiTree.Visualize(false, Key + ", " + ColumnName);

            });
        }

        /// <summary>
        /// Releases nothing: the tree's COM object is shared with the tree, its nodes and their cells.
        /// </summary>
        public override void Dispose()
        {
        }

    }
}
