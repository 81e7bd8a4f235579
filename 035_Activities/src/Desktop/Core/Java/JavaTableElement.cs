/*
 * Reads a Java table through Access Bridge table calls and copies it into a DataTable of string
 * columns. The constructor accepts only nodes that report table support. RowCount and ColumnCount
 * query the bridge again on each access, so they reflect the table at that moment. CopyToDataTable
 * first builds columns from the header table, then reads every cell by row and column, wrapping
 * each cell in a JavaElement only long enough to read its text.
 */
using System;
using System.Data;
using WindowsAccessBridgeInterop;

namespace Activities.Desktop.Core.Java;

public class JavaTableElement : JavaElement
{
    private readonly AccessibleContextNode _node;

    public JavaTableElement(AccessibleContextNode node)
        : base(node)
    {
        if (node is null)
        {
            throw new ArgumentNullException(nameof(node));
        }

        if (!node.SupportsAccessibleTable())
        {
            throw new ArgumentException("Node does not support accessible table interface.", nameof(node));
        }

        this._node = node;
    }

    private AccessibleTableInfo GetTableInfo()
    {
        _node.AccessBridge.Functions.GetAccessibleTableInfo(_node.JvmId, _node.AccessibleContextHandle, out AccessibleTableInfo tableInfo);
        return tableInfo;
    }

    /// <summary>
    /// Returns a new node for the cell at a zero-based row and column; the caller disposes it, as
    /// GetCellValues does through the wrapping JavaElement.
    /// </summary>
    private AccessibleContextNode GetTableCellNode(int row, int column)
    {
        _node.AccessBridge.Functions.GetAccessibleTableCellInfo(_node.JvmId, _node.AccessibleContextHandle, row, column, out AccessibleTableCellInfo tableCellInfo);
        return new AccessibleContextNode(_node.AccessBridge, tableCellInfo.accessibleContext);
    }

    private string[] GetColumnHeaders()
    {
        var functions = _node.AccessBridge.Functions;
        // Headers come from a separate accessible table, whose row 0 holds one header cell per
        // column.
        functions.GetAccessibleTableColumnHeader(_node.JvmId, _node.AccessibleContextHandle, out AccessibleTableInfo tableColumnsHeader);

        var columnHeaders = new string[tableColumnsHeader.columnCount];

        for (int i = 0; i < tableColumnsHeader.columnCount; i++)
        {
            functions.GetAccessibleTableCellInfo(_node.JvmId, tableColumnsHeader.accessibleTable, 0, i, out AccessibleTableCellInfo tableCellInfo);
            using var tableCell = new JavaElement(new AccessibleContextNode(_node.AccessBridge, tableCellInfo.accessibleContext));
            columnHeaders[i] = tableCell.GetText();
        }
        
        return columnHeaders;
    }

    private string[][] GetCellValues()
    {
        // Sizes are read once, so every row array gets the same column count even if the table
        // changes during the copy.
        var rows = RowCount;
        var columns = ColumnCount;

        var cellValues = new string[rows][];

        for (int i = 0; i < rows; i++)
        {
            cellValues[i] = new string[columns];
            for (int j = 0; j < columns; j++)
            {
                using var tableCellElement = new JavaElement(GetTableCellNode(i, j));
                cellValues[i][j] = tableCellElement.GetText();
            }
        }

        return cellValues;
    }

    public int RowCount => GetTableInfo().rowCount;

    public int ColumnCount => GetTableInfo().columnCount;

    public DataTable CopyToDataTable()
    {
        var dataTable = new DataTable();
        var columnHeaders = GetColumnHeaders();
        
        foreach (var column in columnHeaders)
        {
            // All columns are typed as string; two headers with the same text make Add throw
            // DuplicateNameException.
            dataTable.Columns.Add(column, typeof(string));
        }

        var cellValues = GetCellValues();
        for (int i = 0; i < cellValues.Length; i++)
        {
            var dataRow = dataTable.NewRow();
            for (int j = 0; j < cellValues[i].Length; j++)
            {
                // Cells are placed by position, not by header name.
                dataRow[j] = cellValues[i][j];
            }
            dataTable.Rows.Add(dataRow);
        }
        
        return dataTable;
    }
}
