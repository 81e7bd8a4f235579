using System;

namespace VALVINOR.Master.Exceptions
{
    /// <summary>
    /// Thrown when an activity needs the Master server and no connection is established.
    /// </summary>
    public class NotConnectedToMasterException : Exception
    {
        public NotConnectedToMasterException()
            : base("Not connected to EVVIVIO Master.")
        {
        }
    }

    /// <summary>
    /// Thrown when the requested data element does not exist on the Master server.
    /// </summary>
    public class DataElementNotFoundException : Exception
    {
        public DataElementNotFoundException()
            : base("The data element was not found on EVVIVIO Master.")
        {
        }
    }

    /// <summary>
    /// Thrown when the Master server's API is older than the version a call requires.
    /// </summary>
    public class LowMasterVersionException : Exception
    {
        public LowMasterVersionException(Version requiredVersion, string message = null)
            : base(message ?? $"EVVIVIO Master API version {requiredVersion} or later is required.")
        {
            RequiredVersion = requiredVersion;
        }

        public Version RequiredVersion { get; }
    }

    /// <summary>
    /// Thrown when a cached project folder fails its control sum check.
    /// </summary>
    public class InvalidCacheException : Exception
    {
        public InvalidCacheException(string message)
            : base(message)
        {
        }
    }
}
