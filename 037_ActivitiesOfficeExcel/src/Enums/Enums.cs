namespace Activities.Office.Excel.Enums
{
    /// <summary> AddDeleteRow's options. </summary>
    public enum AddDelRow
    {
        AddEmptyRow,
        DeleteRow
    }

    /// <summary> DeleteRange's options. </summary>
    public enum ClearDelete
    {
        Clear,
        Delete
    }

    /// <summary> Where the cells below or to the right move when a range is deleted. </summary>
    public enum DeleteRangeType
    {
        ShiftCellsUp,
        ShiftCellsLeft
    }

    /// <summary> Which edges of a range's cells SetBorder draws. </summary>
    public enum CellBorderType
    {
        All
    }
}
