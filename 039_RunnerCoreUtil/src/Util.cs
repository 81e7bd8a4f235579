/*
 * Defines two plain enumerations without behavior; each member gets an implicit integer, counting
 * from zero in declaration order.
 */
namespace Runner.Core.Util {
    public enum DialogResult {
        Ok,
        Yes,
        No,
        Cancel,
        None,
        YesWithOption,
        Connection,
        StopChecked
    }

    public enum SortPriority {
        /// <summary>
        /// Unknown, being zero, is the value an unassigned SortPriority field holds.
        /// </summary>
        Unknown,
        TheLowest,
        Low,
        Medium,
        High,
        TheHighest,
        ConnectionsPrority,
        CustomContactsPriority,
        AlwaysFirst,
        Busy,
        Connection,
        CustomContact,
        Default,
        Disabled,
        Free,
        NetworkError,
        Runner,
        UpdateNeededOrUnloaded
    }
}
