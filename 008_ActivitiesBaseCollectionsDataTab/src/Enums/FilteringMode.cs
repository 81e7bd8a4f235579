namespace Activities.BaseCollections.DataTable.Logic.Enums
{
    /// <summary>
    /// Whether rows matching the conditions are kept (Including) or dropped (Excluding).
    /// </summary>
    public enum FilteringMode
    {
        Including,
        Excluding
    }
}
