using System;

namespace VALVINOR.Master
{
    /// <summary>
    /// Master connection state
    /// </summary>
    public interface IMasterStatus
    {
        /// <summary>
        /// Master version.
        /// </summary>
        Version MasterVersion { get; }

        /// <summary>
        /// Master connection status.
        /// </summary>
        VALVINOR.Master.Enum.ConnectionStatus Status { get; }
    }
}
