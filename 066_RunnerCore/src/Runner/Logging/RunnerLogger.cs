/*
 * Static wrapper that sends messages and exceptions to one NLog logger named RunnerLogger, mapping
 * each method onto the matching NLog level, with Warning going to Warn; the members are internal,
 * so only this assembly logs through it.
 */
using NLog;
namespace Runner.Logging
{
    public class RunnerLogger
    {
        /// <summary>
        /// Fetched once at type initialization; NLog updates it when LogManager.Configuration
        /// changes.
        /// </summary>
        private static Logger _logger = NLog.LogManager.GetLogger("RunnerLogger");

        internal static void Fatal(string message)
        {
            _logger.Fatal(message);
        }

        internal static void Fatal(Exception exp)
        {
            _logger.Fatal(exp);
        }

        internal static void Error(string message)
        {
            _logger.Error(message);
        }

        internal static void Error(Exception exp)
        {
            _logger.Error(exp);
        }

        internal static void Warning(string message)
        {
            _logger.Warn(message);
        }

        internal static void Info(string message)
        {
            _logger.Info(message);
        }

        internal static void Debug(string message)
        {
            _logger.Debug(message);
        }

        internal static void Trace(string message)
        {
            _logger.Trace(message);
        }


    }
}
