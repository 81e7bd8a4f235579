namespace Runner.Core.Util {
    public enum DialogResult {
        Ok,
        Yes,
        No,
        Cancel,
        None,
        YesWithOption,
    }

    /// <summary>
    /// Values are ordered ascending, so inserting a member shifts every later numeric value.
    /// </summary>
    public enum SortPriority {
        Unknown,
        TheLowest,
        Low,
        Medium,
        High,
        TheHighest,
        ConnectionsPrority,
        CustomContactsPriority,
        AlwaysFirst
    }
}
