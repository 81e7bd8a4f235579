using System;

namespace VALVINOR.Logic
{
    /// <summary>
    /// PlatformVersion is stored with each saved file.
    /// </summary>
    public interface IRobotizationFile
    {
        /// <summary>
        /// File platform version
        /// </summary>
        Version PlatformVersion { get; set; }
    }
}
