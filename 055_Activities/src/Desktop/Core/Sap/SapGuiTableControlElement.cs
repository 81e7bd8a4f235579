/*
 * Wraps an SAP GUI table control so rows can be read, scrolled and selected by position. Reading
 * goes through the vertical scrollbar. GetVisibleTable copies the rows currently in view into a
 * DataTable, and GetTable pages the scrollbar from its minimum, merging each page until the end is
 * reached. Each scrollbar write re-fetches the control by Id through the owning window, so later
 * reads see the scrolled state.
 */
using System.Runtime.Versioning;
using sapfewse;

namespace Activities.Desktop.Core.Sap;
[System.Serializable()]
public sealed class SapGuiTableControlElement : SapGuiVComponentElement
{
    /// <summary>
    /// Window that owns the table, kept so the control can be looked up again by Id after
    /// scrolling.
    /// </summary>
    private readonly GuiFrameWindow _window;
    internal SapGuiTableControlElement(GuiTableControl element, GuiFrameWindow window) : base(element)
    {
        _tableControl = element;
        _window = window;
        Id = _tableControl.Id;
    }

    public string Id { get; }

    /// <summary>
    /// Replaced after each scroll, so every member reads the control through this field rather than
    /// a cached copy.
    /// </summary>
    GuiTableControl _tableControl;

    /// <summary>
    /// Gets or sets the vertical scrollbar position of the SapGuiTableControlElement.
    /// </summary>
    public int VerticalScrollBarPosition
    {
        get
        {
            return _tableControl.VerticalScrollbar.Position;
        }

        set
        {
            _tableControl.VerticalScrollbar.Position = value;

            // Key: When the Position is set, the table control thinks you have scrolled for action and this accessing its guiVScrollbar method is required to trigger the remaining events in the event chains 
            _tableControl = (GuiTableControl) _window.FindById(Id);
        }
    }

    public int VerticalScrollBarMinPosition => _tableControl.VerticalScrollbar.Minimum;

    public int VerticalScrollBarMaxPosition => _tableControl.VerticalScrollbar.Maximum;

    public int VerticalScrollBarPageSize => _tableControl.VerticalScrollbar.PageSize;

    public int VisibleRowCount => _tableControl.VisibleRowCount;

    /// <summary>
    /// Rows run from index 0 to the scrollbar maximum, e.g. a maximum of 49 gives 50 rows.
    /// </summary>
    public int CountRow => VerticalScrollBarMaxPosition + 1;

    /// <summary>
    /// Gets the datatable based on the current vertical scroll bar position.
    /// </summary>
    /// <returns></returns>
    public System.Data.DataTable GetVisibleTable()
    {
        System.Data.DataTable table = new System.Data.DataTable();
        // Column titles become DataTable column names. A repeated title gets a numeric suffix, so
        // "Name", "Name" becomes "Name", "Name1".
        foreach (GuiTableColumn item in _tableControl.Columns)
        {
            if (table.Columns.Contains(item.Title))
            {
                table.Columns.Add(CreateColumnName(item.Title, table.Columns));
            }
            else
            {
                table.Columns.Add(item.Title);
            }
        }

        for (int i = 0; i < _tableControl.VisibleRowCount; i++)
        {
            // Stops at the first empty row, so a view partly past the data ends early.
            if (_tableControl.GetAbsoluteRow(VerticalScrollBarPosition + i).Length <= 0)//Sometimes SAP return an Empty GuiTableRow
            {
                break;
            }
            System.Data.DataRow newRow = table.NewRow();
            for (int j = 0; j < _tableControl.Columns.Count; j++)
            {
                try
                {
                    // Cell text is read by visible row i. When that fails, the cell is taken from
                    // the absolute row at scroll position plus i and parsed generically, and an
                    // empty string is the last fallback.
                    newRow[j] = _tableControl.GetCell(i, j).Text;
                }
                catch
                {
                    // This isn't a textbox element, try to get the value another way.
                    try
                    {
                        var row = _tableControl.GetAbsoluteRow(VerticalScrollBarPosition + i);
                        if (row.Length > j)
                        {
                            if (SapGuiElement.TryParse(row.Item(j), out var element))
                            {
                                newRow[j] = element.GetText();
                            }
                            else
                            {
                                newRow[j] = string.Empty;
                            }
                        }
                    }
                    catch
                    {
                        newRow[j] = string.Empty;
                    }
                }
            }
            table.Rows.Add(newRow);
        }
        return table;
    }
    public System.Data.DataTable GetTable()
    {
        // Starts from the top so every row is collected.
        if (VerticalScrollBarPosition != VerticalScrollBarMinPosition)
        {
            VerticalScrollBarPosition = VerticalScrollBarMinPosition;
        }

        var dataTable = new System.Data.DataTable();

        while (true)
        {
            System.Data.DataTable visibleTable = GetVisibleTable();
            if (visibleTable.Rows.Count <= 0)
            {
                break;
            }

            // Each page is appended to the result. Pages share the same column names, so the
            // schema is taken once.
            dataTable.Merge(visibleTable, true, System.Data.MissingSchemaAction.AddWithKey);

            // Stops once the view covers the last row. E.g. with maximum 49, 20 visible rows and
            // page size 20, positions 0, 20 and 40 are read, and 40 + 20 > 49 ends the loop.
            if (VerticalScrollBarPosition + VisibleRowCount > VerticalScrollBarMaxPosition)
            {
                break;
            }

            VerticalScrollBarPosition += VerticalScrollBarPageSize;
        }

        return dataTable;
    }

    public void SelectAllColumns()
    {
        _tableControl.SelectAllColumns();
    }

    public void DeselectAllColumns()
    {
        _tableControl.DeselectAllColumns();
    }

    /// <summary>
    /// Scrolls first so the absolute row is in view before its selection is changed.
    /// </summary>
    public void SelectAbsoluteRow(int indx)
    {
        ScrollToIndexElement(indx);
        _tableControl.GetAbsoluteRow(indx).Selected = true;
    }

    public void DeselectAbsoluteRow(int indx)
    {
        ScrollToIndexElement(indx);
        _tableControl.GetAbsoluteRow(indx).Selected = false;
    }

    public void SelectVisibleRow(int indx)
    {
        if (indx > VisibleRowCount || indx < 0)
            throw new ArgumentException(string.Format(Activities.SAP.Properties.Resources.Exception_Row_IndexOutRange, indx));
        (_tableControl.Rows.Item(indx) as GuiTableRow).Selected = true;
    }

    public void DeselectVisibleRow(int indx)
    {
        if (indx > VisibleRowCount || indx < 0)
            throw new ArgumentException(string.Format(Activities.SAP.Properties.Resources.Exception_Row_IndexOutRange, indx));
        (_tableControl.Rows.Item(indx) as GuiTableRow).Selected = false;
    }

    public void VerticalScroll(int position)
    {
        VerticalScrollBarPosition = position;
    }

    private void ScrollToIndexElement(int indx)
    {
        // Valid indexes are 0 to CountRow - 1.
        if (indx < 0 || indx > CountRow - 1)
            throw new ArgumentException(string.Format(Activities.SAP.Properties.Resources.Exception_Row_IndexOutRange, indx));

        // Scrolls only when the row is outside the view, placing it one row below the top. E.g.
        // position 0, 10 visible, index 25 gives position 24.
        if (VerticalScrollBarPosition > indx)
            VerticalScrollBarPosition = System.Math.Max(0, indx - 1);
        else if (VerticalScrollBarPosition + VisibleRowCount <= indx)
            VerticalScrollBarPosition = (indx - 1);

    }

    /// <summary>
    /// Tries suffixes 1, 2, … until unused. A third "Name" becomes "Name2" because "Name1" is
    /// taken.
    /// </summary>
    private string CreateColumnName(string columnName, System.Data.DataColumnCollection dataColumns)
    {
        int i = 0;
        do
        {
            i++;
        } while (dataColumns.Contains(columnName + i.ToString()));
        return columnName + i.ToString();
    }
}
