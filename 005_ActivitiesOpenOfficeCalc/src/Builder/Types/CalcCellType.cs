namespace Activities.OpenOffice.Calc.Builder.Types;

/// <summary>
/// Value type chosen for a cell written by WriteCell; String is written as text.
/// </summary>
public enum CalcCellType
{
    String,
    Float,
    DateTime,
}
