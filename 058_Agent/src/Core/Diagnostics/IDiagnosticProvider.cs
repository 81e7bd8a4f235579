namespace Agent.Core.Diagnostics {
    using Models;
    using System.Collections.Generic;

    /// <summary>
    /// Interface defines providing diagnostic information about Agent and system.
    /// </summary>
    public interface IDiagnosticProvider {
        /// <summary>
        /// Gets the screenshot of all screens in bmp format.
        /// </summary>
        /// <param name="defaultDpi">Default image DPI.</param>
        /// <returns>Byte array of data with bmp image of screenshot.</returns>
        byte[] GetScreenshotData(float defaultDpi = 96.0f);

        /// <summary>
        /// Get percentage of memory that are used to allocate processes.
        /// </summary>
        /// <returns>Formatted string containing percentage of allocated memory.</returns>
        string GetAllocatedMemoryPercent();

        /// <summary>
        /// Gets list of processes, which consumes the most CPU time
        /// </summary>
        /// <param name="processesCount">Count of processes that will be returned.</param>
        /// <returns>List of processes represented by <see cref="Process"/> instances.</returns>
        List<Process> GetTopConsumingProcesses(int processesCount = 10);

        /// <summary>
        /// Gets list of last messages from particular event log.
        /// </summary>
        /// <param name="eventProvider">Log that will be describes.</param>
        /// <param name="eventCount">Desired amount of events in log.</param>
        /// <returns>List of <see cref="EventMessage"/> from particular event provider.</returns>
        List<EventMessage> GetLastMessagesFromEventLog(EventProvider eventProvider, int eventCount = 10);
    }
}
