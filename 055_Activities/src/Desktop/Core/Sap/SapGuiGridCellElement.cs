/*
 * Wraps one cell of a SAP GUI grid view as a UI element, addressed by its row index and column
 * key. Every action and query is passed to the owning GuiGridView along with that row and key. The
 * cell object therefore keeps no cell state of its own and always reflects the grid's current
 * values.
 */
using System.Drawing;

using sapfewse;

namespace Activities.Desktop.Core.Sap;

public class SapGuiGridCellElement : SapGuiElement
{
    internal const string RowIndexAttribute = "RowIndex";
    internal const string ColumnKeyAttribute = "ColumnKey";
    private readonly GuiGridView _guiGridView;

    /// <summary>
    /// Rejects a null grid, a negative row and a blank column key; the row is not checked against
    /// the grid's row count here.
    /// </summary>
    public SapGuiGridCellElement(GuiGridView guiGridView, int rowIndex, string columnKey)
    {
        if (guiGridView is null)
        {
            throw new ArgumentNullException(nameof(guiGridView));
        }

        if (rowIndex < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(rowIndex));
        }

        if (string.IsNullOrWhiteSpace(columnKey))
        {
            throw new ArgumentException("Column name cannot be null or whitespace", nameof(columnKey));
        }

        _guiGridView = guiGridView;
        RowIndex = rowIndex;
        ColumnKey = columnKey;
    }

    public override bool IsEnabled => true;

    public override IntPtr NWHandle => IntPtr.Zero;

    public int RowIndex { get; }

    public string ColumnKey { get; }

    /// <summary>
    /// Focus runs first so that the grid's current cell is this one, and DoubleClickCurrentCell
    /// then acts on it. Any other click type only focuses the cell.
    /// </summary>
    public override void Click(MouseClickType clickType = MouseClickType.LeftClick, bool focusBeforeClick = true, int offsetX = 50, int offsetY = 50)
    {
        Focus();
        if (clickType == MouseClickType.DoubleClick)
        {
            _guiGridView.DoubleClickCurrentCell();
        }
    }

    public override void EnterText(string text)
    {
        // Cells the grid reports as not changeable are skipped without error, so the text is
        // simply not written.
        if (_guiGridView.GetCellChangeable(RowIndex, ColumnKey))
        {
            _guiGridView.ModifyCell(RowIndex, ColumnKey, text);
        }
    }

    public override void Focus()
    {
        _guiGridView.SetCurrentCell(RowIndex, ColumnKey);
        // Also selects the whole row; for row 3 the selection string is "3".
        _guiGridView.SelectedRows = RowIndex.ToString();
    }

    public override List<UIElement> GetChildElements() => new();

    public override UIElement GetParent() => new SapGuiGridElement(_guiGridView);

    /// <summary>
    /// The grid reports cell offsets relative to itself, so its screen position is added to get
    /// screen coordinates.
    /// </summary>
    public override Rectangle GetRectangle() => new(
        _guiGridView.ScreenLeft + _guiGridView.GetCellLeft(RowIndex, ColumnKey),
        _guiGridView.ScreenTop + _guiGridView.GetCellTop(RowIndex, ColumnKey),
        _guiGridView.GetCellWidth(RowIndex, ColumnKey),
        _guiGridView.GetCellHeight(RowIndex, ColumnKey));

    public override string GetText() => _guiGridView.GetCellValue(RowIndex, ColumnKey);

    public override string GetXPathToElement() => $"/SapGuiElement[@Id='{_guiGridView.Id}' and @{RowIndexAttribute}='{RowIndex}' and @{ColumnKeyAttribute}='{ColumnKey}']";

    public override void Highlight(int milliseconds = 0)
    {
    }

    public override void Dispose()
    {
    }

    /// <summary>
    /// Any name not listed here returns null.
    /// </summary>
    protected override string GetPropertyValue(string propertyName) => propertyName switch
    {
        "ControlType" => "GuiGridViewCell",
        "ProcessId" => SapGuiProvider.SapGuiProcessId?.ToString(),
        "Id" => _guiGridView.Id,
        RowIndexAttribute => RowIndex.ToString(),
        ColumnKeyAttribute => ColumnKey,
        _ => null,
    };

    protected override IEnumerable<string> GetPropertyNames()
    {
        yield return "ControlType";
        yield return "ProcessId";
        yield return "Id";
        yield return RowIndexAttribute;
        yield return ColumnKeyAttribute;
    }
}
