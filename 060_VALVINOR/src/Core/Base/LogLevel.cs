namespace VALVINOR.Core.Base
{
    /// <summary>
    /// Level of a log entry, as NLog names them.
    /// </summary>
    public enum LogLevel
    {
        Trace,

        Debug,

        Info,

        Warn,

        Error,

        Fatal
    }
}
