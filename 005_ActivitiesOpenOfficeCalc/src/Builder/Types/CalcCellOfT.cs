namespace Activities.OpenOffice.Calc.Builder.Types;

/// <summary>
/// Generic cell.
/// </summary>
/// <typeparam name="T">Cell value type.</typeparam>
public class CalcCell<T>
    : CalcCell
{
    /// <summary>
    /// Gets or sets actual value of a cell.
    /// </summary>
    public T? Value { get; set; }

    /// <summary>
    /// Get value of a cell.
    /// </summary>
    /// <returns>Cell value.</returns>
    public override object? GetValue() => Value;
}
