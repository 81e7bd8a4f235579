namespace Activities.BaseCollections.DataTable.Logic.Enums
{
    /// <summary>
    /// How FilteringCondition.Check compares the compiled expression with a cell value.
    /// </summary>
    public enum FilteringConditionOperator
    {
        Equal,
        NotEqual,
        Less,
        LessOrEqual,
        Greater,
        GreaterOrEqual,
        Contains,
        NotContains
    }
}
