namespace Agent.Core.Diagnostics {

    /// <summary>
    /// Enum that lists the event providers we have access to.
    /// </summary>
    public enum EventProvider { System, Application }
}
