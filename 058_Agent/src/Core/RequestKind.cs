namespace Agent.Core {

    /// <summary>
    /// Enum that lists what kind of request we are communicating with.
    /// </summary>
    internal enum RequestKind {

        /// <summary>
        /// Values start at 1, so the default zero matches no kind.
        /// </summary>
        NewRobotParams = 1,

        CompetitiveLicense = 2,

        Queue = 3
    }
}
