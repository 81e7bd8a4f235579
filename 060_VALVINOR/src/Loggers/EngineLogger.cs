/*
 * Wraps an NLog logger so that every message goes through Write, whatever its level. Write logs
 * the message and then raises OnLog with the same LogEventInfo for listeners in the process. The
 * level helpers only pick the LogLevel.
 */
using NLog;
using System;

namespace VALVINOR.Loggers
{
    public class EngineLogger
    {
        private readonly Logger _logger;

        public EngineLogger(Logger logger)
        {
            this._logger = logger ?? throw new ArgumentNullException("logger");
        }

        /// <summary>
        /// Raised synchronously on the logging thread, after NLog has handled the event.
        /// </summary>
        public event EventHandler<LogEventInfo> OnLog;

        public void Write(LogLevel logLevel, string message, params object[] args)
        {
            // Message and args stay unformatted in the event; they are combined only when a target
            // or listener renders it.
            var eventInfo = LogEventInfo.Create(logLevel, _logger.Name, null, message, args);
            // Passing the wrapper type lets NLog skip EngineLogger's own frames when it resolves
            // the calling method, for example for call-site layouts.
            _logger.Log(typeof(EngineLogger), eventInfo);
            OnLog?.Invoke(this, eventInfo);
        }

        internal void Info(string message, params object[] args)
        {
            Write(LogLevel.Info, message, args);
        }

        internal void Error(string message, params object[] args)
        {
            Write(LogLevel.Error, message, args);
        }

        internal void Debug(string message, params object[] args)
        {
            Write(LogLevel.Debug, message, args);
        }

        internal void Fatal(string message, params object[] args)
        {
            Write(LogLevel.Fatal, message, args);
        }

        internal void Trace(string message, params object[] args)
        {
            Write(LogLevel.Trace, message, args);
        }

        internal void Warn(string message, params object[] args)
        {
            Write(LogLevel.Warn, message, args);
        }
    }
}
