namespace Runner.Core.Statuses
{
    /// <summary>
    /// Status of the master tasks impact. 
    /// Shows what do we have now with all the translates.
    /// i.e. if in the database we have 4 objects; 2 of them belong to one translate, other 2 - to the another translate
    ///      4 objects might belong to the master task with two translates. Statuses of these objects: 2 of that are Complete, other 2 - Failed.
    ///      Means: MasterTaskStatus = Complete, MasterTaskImpactStatus = Failed.
    /// </summary>
    public enum MasterTaskImpactStatus
    {
        /// <summary>
        /// Values are explicit, so reordering members keeps their numbers. They differ from
        /// TaskStatus, where Complete is 4, so converting by number between the two enums
        /// mismatches states.
        /// </summary>
        Inactive =      0,
        Ready =         1,
        Running =       2,
        Complete =      3,
        Failed =        4,
        Canceled =      5,
        InQueue =       6,
        TimedOut =      7,
        Accepted,
        Active,
        Cancel,
        ConditionallyAccepted,
        Error,
        InProcess,
        InProcessing,
        InProgress,
        Pending,
        Queued,
        Rejected,
        Unknown,
        Waiting
    }
}
