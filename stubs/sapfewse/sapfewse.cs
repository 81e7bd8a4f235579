// Stands in for the sapfewse interop (SAP GUI Scripting API, tlbimp of sapfewse.ocx): the interfaces and members
// 055 calls, laid out as the scripting API documents them (GuiComponent < GuiVComponent < GuiVContainer).
// Only a running SAP GUI hands out these objects; there is none here.
using System.Collections;

namespace sapfewse
{
    public interface GuiComponent
    {
        string Name { get; }
        string Type { get; }
        int TypeAsNumber { get; }
        bool ContainerType { get; }
        string Id { get; }
        GuiComponent Parent { get; }
    }

    public interface GuiVComponent : GuiComponent
    {
        string Text { get; set; }
        int Left { get; }
        int Top { get; }
        int Width { get; }
        int Height { get; }
        int ScreenLeft { get; }
        int ScreenTop { get; }
        string Tooltip { get; }
        bool Changeable { get; }
        bool Modified { get; }
        string IconName { get; }
        string AccTooltip { get; }
        GuiComponentCollection AccLabelCollection { get; }
        string AccText { get; }
        string AccTextOnRequest { get; }
        GuiComponent ParentFrame { get; }
        bool IsSymbolFont { get; }
        string DefaultTooltip { get; }
        void SetFocus();
        bool Visualize(bool On, object InnerObject = null);
        GuiCollection DumpState(string InnerObject);
        void ShowContextMenu();
    }

    public interface GuiContainer : GuiComponent
    {
        GuiComponentCollection Children { get; }
        GuiComponent FindById(string Id, object Raise = null);
    }

    public interface GuiVContainer : GuiVComponent, GuiContainer
    {
        GuiComponent FindByName(string Name, string Type);
        GuiComponent FindByNameEx(string Name, int Type);
        GuiComponentCollection FindAllByName(string Name, string Type);
        GuiComponentCollection FindAllByNameEx(string Name, int Type);
    }

    public interface GuiComponentCollection : IEnumerable
    {
        int Count { get; }
        int Length { get; }
        string Type { get; }
        int TypeAsNumber { get; }
        GuiComponent ElementAt(int Index);
        GuiComponent Item(object Index);
    }

    public interface GuiCollection : IEnumerable
    {
        int Count { get; }
        int Length { get; }
        string Type { get; }
        int TypeAsNumber { get; }
        object ElementAt(int Index);
        object Item(object Index);
        void Add(object Item);
    }
}

namespace sapfewse
{

    public interface GuiShell : GuiVContainer { string SubType { get; } int Handle { get; } }

    public interface GuiTree : GuiShell
    {
        object GetAllNodeKeys();
        object GetColumnNames();
        string GetNodeTextByKey(string NodeKey);
        string GetItemText(string NodeKey, string ItemName);
        int GetNodeLeft(string NodeKey);
        int GetNodeTop(string NodeKey);
        int GetNodeWidth(string NodeKey);
        int GetNodeHeight(string NodeKey);
        int GetItemLeft(string NodeKey, string ItemName);
        int GetItemTop(string NodeKey, string ItemName);
        int GetItemWidth(string NodeKey, string ItemName);
        int GetItemHeight(string NodeKey, string ItemName);
        void SelectNode(string NodeKey);
        void SelectItem(string NodeKey, string ItemName);
        void DoubleClickNode(string NodeKey);
        void DoubleClickItem(string NodeKey, string ItemName);
    }

    public interface GuiGridView : GuiShell
    {
        int RowCount { get; }
        int ColumnCount { get; }
        int VisibleRowCount { get; }
        int FirstVisibleRow { get; set; }
        string SelectedRows { get; set; }
        object ColumnOrder { get; }
        int ToolbarButtonCount { get; }
        string GetCellValue(int Row, string Column);
        bool GetCellChangeable(int Row, string Column);
        int GetCellLeft(int Row, string Column);
        int GetCellTop(int Row, string Column);
        int GetCellWidth(int Row, string Column);
        int GetCellHeight(int Row, string Column);
        string GetDisplayedColumnTitle(string Column);
        void SetCurrentCell(int Row, string Column);
        void ModifyCell(int Row, string Column, string Value);
        void DoubleClickCurrentCell();
        string GetToolbarButtonId(int ButtonPos);
        string GetToolbarButtonTooltip(int ButtonPos);
        void PressToolbarButton(string Id);
        void PressToolbarContextButton(string Id);
        void SelectContextMenuItemByText(string Text);
    }

    public interface GuiToolbarControl : GuiShell
    {
        int ButtonCount { get; }
        string GetButtonId(int Pos);
        string GetButtonTooltip(int Pos);
        void PressButton(string Id);
        void PressContextButton(string Id);
        void SelectContextMenuItemByText(string Text);
    }

    public interface GuiScrollbar
    {
        int Position { get; set; }
        int Minimum { get; }
        int Maximum { get; }
        int PageSize { get; }
    }

    public interface GuiTableControl : GuiVContainer
    {
        GuiScrollbar VerticalScrollbar { get; }
        int VisibleRowCount { get; }
        GuiCollection Rows { get; }
        GuiCollection Columns { get; }
        GuiTableRow GetAbsoluteRow(int Index);
        GuiVComponent GetCell(int Row, int Column);
        void SelectAllColumns();
        void DeselectAllColumns();
    }

    public interface GuiTableRow
    {
        int Length { get; }
        bool Selected { get; set; }
        GuiComponent Item(object Index);
    }

    public interface GuiTableColumn { string Title { get; } }

    public interface GuiSimpleContainer : GuiVContainer { }

    public interface GuiFrameWindow : GuiVContainer
    {
        int Handle { get; }
        bool Iconic { get; }
    }

    public interface GuiToolbar : GuiVContainer { }

    public interface GuiStatusbar : GuiVComponent
    {
        string MessageType { get; }
        string MessageId { get; }
        string MessageNumber { get; }
        string get_MessageParameter(int Index);
        int Handle { get; }
    }

    public interface GuiSession : GuiContainer
    {
        GuiFrameWindow ActiveWindow { get; }
        object FindByPosition(int X, int Y, object Raise = null);
        void StartTransaction(string Transaction);
    }

    public interface GuiMenubar : GuiVContainer { }
    public interface GuiMenu : GuiVContainer { void Select(); }
    public interface GuiLabel : GuiVComponent { }

    public interface GuiComboBox : GuiVComponent
    {
        string Key { get; set; }
        string Value { get; set; }
        GuiCollection Entries { get; }
        GuiComboBoxEntry CurListBoxEntry { get; }
    }

    public interface GuiComboBoxEntry
    {
        string Key { get; }
        string Value { get; }
    }

    public interface GuiTab : GuiVContainer { void Select(); }
    public interface GuiTabStrip : GuiVContainer { GuiTab SelectedTab { get; } }
    public interface GuiRadioButton : GuiVComponent { bool Selected { get; } void Select(); }
    public interface GuiCheckBox : GuiVComponent { bool Selected { get; set; } }
    public interface GuiButton : GuiVComponent { void Press(); }
    public interface GuiBox : GuiVComponent { }
    public interface GuiConnection : GuiContainer { GuiComponentCollection Sessions { get; } }
    public interface GuiApplication : GuiContainer { GuiComponentCollection Connections { get; } }
}
