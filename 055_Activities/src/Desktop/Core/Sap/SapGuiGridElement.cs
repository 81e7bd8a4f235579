/*
 * Wraps a SAP GUI grid view as a UI element that exposes its cells as rows of cell elements,
 * exports its contents to a DataTable and drives its toolbar buttons and context menus. The
 * constructor builds Rows for every row index and records the toolbar buttons that have tooltips.
 * AllRows is built lazily by scrolling through the grid and is then cached. Cell and button lists
 * are snapshots taken when they are built, while RowCount and ColumnCount read the live grid.
 * Toolbar actions look up a button id in the snapshot, pass it to the grid, and throw when no id
 * is found.
 */
using System.Data;

namespace Activities.Desktop.Core.Sap;

using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;

using Activities.SAP.Core.Toolbar;
using Activities.SAP.Properties;

using sapfewse;

[Serializable]
public class SapGuiGridElement : SapGuiVComponentElement, IToolbar
{
    private readonly GuiGridView _gridView;
    /// <summary>
    /// Cache filled by ParseAllGridView; it stays null until that method first runs.
    /// </summary>
    private ReadOnlyCollection<ReadOnlyCollection<SapGuiGridCellElement>> _allRows;

    public SapGuiGridElement(GuiGridView gridView)
        : base(gridView)
    {
        _gridView = gridView ?? throw new ArgumentNullException(nameof(gridView));
        Rows = ParseVisibleGridView();
        GuiShellToolbarButtons = GetToolbarButton();
    }

    public int RowCount => _gridView.RowCount;

    public int ColumnCount => _gridView.ColumnCount;

    public int ToolbarButtonCount => _gridView.ToolbarButtonCount;

    public ReadOnlyCollection<ReadOnlyCollection<SapGuiGridCellElement>> Rows { get; }

    /// <summary>
    /// The first read scrolls the grid to build the rows; later reads return the cached collection.
    /// </summary>
    public ReadOnlyCollection<ReadOnlyCollection<SapGuiGridCellElement>> AllRows => _allRows ?? ParseAllGridView();

    public IEnumerable<SapGuiGridCellElement> VisibleCells => Rows.SelectMany(row => row);

    /// <summary>
    /// Holds only buttons with a non-empty tooltip, so a position in this list can differ from the
    /// grid's own button index.
    /// </summary>
    public ReadOnlyCollection<GuiShellToolbarButton> GuiShellToolbarButtons;

    public IEnumerable<SapGuiGridCellElement> AllCells => AllRows.SelectMany(row => row);

    public ReadOnlyCollection<SapGuiGridCellElement> this[int index] => Rows[index];

    /// <summary>
    /// Column names come from the displayed titles in column order, and a repeated title gets a
    /// number suffix from CreateColumnName. Values are read through AllRows, so the first call may
    /// scroll the grid, and each value is placed by column position.
    /// </summary>
    public DataTable ToDataTable()
    {
        var dataTable = new DataTable();

        foreach (string key in this.EnumerateColumnKeys())
        {
            string columnName = _gridView.GetDisplayedColumnTitle(key);

            if (dataTable.Columns.Contains(columnName))
            {
                dataTable.Columns.Add(CreateColumnName(columnName, dataTable.Columns));
            }
            else
            {
                dataTable.Columns.Add(columnName);
            }
        }

        int rowCount = RowCount;
        int columnCount = ColumnCount;
        for (int rowPos = 0; rowPos < rowCount; ++rowPos)
        {
            DataRow dataRow = dataTable.NewRow();
            for (int colPos = 0; colPos < columnCount; ++colPos)
            {
                dataRow[colPos] = AllRows[rowPos][colPos].GetText();
            }

            dataTable.Rows.Add(dataRow);
        }

        return dataTable;
    }

    public void PressToolbarButtonByIndex(int index)
    {
        // The index counts into the tooltip-filtered list, not into the grid's buttons.
        PressToolbarButtonBySapId(GuiShellToolbarButtons[index].sapId);
    }

    public void PressToolbarButtonByTooltip(string tooltip)
    {
        // Takes the first button with that tooltip; when none matches, the null id makes the press
        // throw.
        string id = GuiShellToolbarButtons.FirstOrDefault(x => x.tooltip == tooltip)?.sapId;
        PressToolbarButtonBySapId(id);
    }

    public void ActiveToolbarContextButtonByIndex(int ind)
    {
        PressToolbarContexButtonBySapId(GuiShellToolbarButtons[ind].sapId);
    }

    public void ActiveToolbarContextButtonByTooltip(string toolTip)
    {
        string id = GuiShellToolbarButtons.FirstOrDefault(x => x.tooltip == toolTip)?.sapId;
        PressToolbarContexButtonBySapId(id);
    }

    public void PressToolbarContextItemByText(string text)
    {
        _gridView.SelectContextMenuItemByText(text);
    }

    public void PressToolbarContextItemByText(int index, string contextMenuName)
    {
        ActiveToolbarContextButtonByIndex(index);

        // Need to increase the delay cause most grids does not support faster execution
        Thread.Sleep(500);
        _gridView.SelectContextMenuItemByText(contextMenuName);
    }

    public void PressToolbarContextItemByText(string tooltip, string contextMenuName)
    {
        ActiveToolbarContextButtonByTooltip(tooltip);

        // Need to increase the delay cause most grids does not support faster execution
        Thread.Sleep(500);
        _gridView.SelectContextMenuItemByText(contextMenuName);
    }

    public void ChangeFirstVisibleRow(int rowIndex)
    {
        _gridView.FirstVisibleRow = rowIndex;
    }

    /// <summary>
    /// Sets FirstVisibleRow to the start of each page and creates cell elements for as many rows as
    /// are visible, at least one per pass. It then restores the original first visible row. With 25
    /// rows and 10 visible, the passes cover rows 0-9, 10-19 and 20-24.
    /// </summary>
    public ReadOnlyCollection<ReadOnlyCollection<SapGuiGridCellElement>> ParseAllGridView()
    {
        int rowCount = RowCount;
        int columnCount = ColumnCount;
        int firstVisibleRow = _gridView.FirstVisibleRow;
        int rowPos = 0;
        var array = new ReadOnlyCollection<SapGuiGridCellElement>[rowCount];
        while (rowPos < rowCount)
        {
            _gridView.FirstVisibleRow = rowPos;
            for (int count = 0; count < Math.Max(1, _gridView.VisibleRowCount); ++count)
            {
                var list = new List<SapGuiGridCellElement>(columnCount);
                foreach (string key in this.EnumerateColumnKeys())
                {
                    list.Add(new SapGuiGridCellElement(_gridView, rowPos, key));
                }

                // When a page runs past the last row, storing at index rowCount throws, and the
                // catch ends that pass so the outer loop also stops; any other failure is
                // rethrown.
                try
                {
                    array[rowPos] = list.AsReadOnly();
                }
                catch
                {
                    // Grid component contain column number more then actual grid columns
                    if (rowPos >= rowCount)
                    {
                        break;
                    }

                    throw;
                }

                ++rowPos;
            }
        }

        _allRows = Array.AsReadOnly(array);
        _gridView.FirstVisibleRow = firstVisibleRow;
        // Returns through AllRows, which now reads the cache just filled.
        return AllRows;
    }

    /// <summary>
    /// Creates a cell for every row index, not only the rows on screen, and does not scroll; cell
    /// elements store only a row and a key, so no cell data is read here.
    /// </summary>
    private ReadOnlyCollection<ReadOnlyCollection<SapGuiGridCellElement>> ParseVisibleGridView()
    {
        int rowCount = RowCount;
        int columnCount = ColumnCount;
        var array = new ReadOnlyCollection<SapGuiGridCellElement>[rowCount];
        for (int rowPos = 0; rowPos < rowCount; ++rowPos)
        {
            var list = new List<SapGuiGridCellElement>(columnCount);
            foreach (string key in this.EnumerateColumnKeys())
            {
                list.Add(new SapGuiGridCellElement(_gridView, rowPos, key));
            }

            array[rowPos] = list.AsReadOnly();
        }

        return Array.AsReadOnly(array);
    }

    /// <summary>
    /// ColumnOrder is cast to GuiCollection and enumerated as column keys in display order.
    /// </summary>
    private IEnumerable<string> EnumerateColumnKeys() => ((GuiCollection)_gridView.ColumnOrder).Cast<string>();

    private ReadOnlyCollection<GuiShellToolbarButton> GetToolbarButton()
    {
        var list = new List<GuiShellToolbarButton>();
        for (int index = 0; index < ToolbarButtonCount; ++index)
        {
            string tooltip = _gridView.GetToolbarButtonTooltip(index);

            if (!string.IsNullOrEmpty(tooltip))
            {
                list.Add(new GuiShellToolbarButton(tooltip, _gridView.GetToolbarButtonId(index)));
            }
        }

        return list.AsReadOnly();
    }

    /// <summary>
    /// Tries suffixes from 1 upward until one is unused; with "Amount" and "Amount1" taken, it
    /// returns "Amount2".
    /// </summary>
    private string CreateColumnName(string columnName, DataColumnCollection dataColumns)
    {
        int count = 0;
        do
        {
            ++count;
        }
        while (dataColumns.Contains(columnName + count.ToString()));

        return columnName + count.ToString();
    }

    /// <summary>
    /// A null or empty id, such as from an unmatched tooltip, throws before the grid is called.
    /// </summary>
    private void PressToolbarButtonBySapId(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            throw new ArgumentOutOfRangeException(Resources.SapGuiGridElement_Error_IdNotFound);
        }

        _gridView.PressToolbarButton(id);
    }

    private void PressToolbarContexButtonBySapId(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            throw new ArgumentOutOfRangeException(Resources.SapGuiGridElement_Error_IdNotFound);
        }

        _gridView.PressToolbarContextButton(id);
    }
}
