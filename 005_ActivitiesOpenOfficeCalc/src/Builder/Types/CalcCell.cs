namespace Activities.OpenOffice.Calc.Builder.Types;

/// <summary>
/// Cell model.
/// </summary>
public class CalcCell
{
    /// <summary>
    /// Gets or sets column index of cell.
    /// </summary>
    public int? ColumnIndex { get; set; }

    /// <summary>
    /// Gets or sets row index of cell.
    /// </summary>
    public int? RowIndex { get; set; }

    /// <summary>
    /// Gets or sets cell type.
    /// </summary>
    public string? Type { get; set; }

    /// <summary>
    /// Gets or sets string value.
    /// </summary>
    public string? StringValue { get; set; }

    /// <summary>
    /// Gets or sets currency value.
    /// </summary>
    public string? CurrencyValue { get; set; }

    /// <summary>
    /// Get value of a cell.
    /// </summary>
    /// <returns>Cell value.</returns>
    public virtual object? GetValue() => StringValue;
}
