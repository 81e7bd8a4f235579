/*
 * Adapts an NLog logger to Microsoft.Extensions.Logging's ILogger. Level checks and writes
 * translate the level through one mapping and then forward to the wrapped logger, so messages from
 * either API land in the same NLog targets.
 */
using System;
using Microsoft.Extensions.Logging;

namespace Agent.Logging;

/// <summary>
/// Обвертка (ILogger) над (NLog.Logger) для совместибилности логирования двух типов.
/// </summary>
public sealed class LogAdapter : ILogger
{
    private readonly NLog.Logger _logger;
    public LogAdapter(NLog.Logger nLogger)
    {
        _logger = nLogger;
    }

    public IDisposable BeginScope<TState>(TState state)
    {
        // Scopes are not supported; the state is dropped and no scope object is returned.
        return null;
    }

    public bool IsEnabled(LogLevel logLevel)
    {
        NLog.LogLevel nLogLevel = ConvertLogLevel(logLevel);
        return _logger.IsEnabled(nLogLevel);
    }

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
    {
        // The caller's formatter builds the text, and the exception is also passed on separately
        // so NLog layouts can render it.
        string message = formatter(state, exception);
        _logger.Log(ConvertLogLevel(logLevel), exception, message);
    }

    private NLog.LogLevel ConvertLogLevel(LogLevel logLevel)
    {
        // Critical maps to Fatal and None maps to Off; any unlisted value falls back to Info.
        return logLevel switch
        {
            LogLevel.Trace => NLog.LogLevel.Trace,
            LogLevel.Debug => NLog.LogLevel.Debug,
            LogLevel.Information => NLog.LogLevel.Info,
            LogLevel.Warning => NLog.LogLevel.Warn,
            LogLevel.Error => NLog.LogLevel.Error,
            LogLevel.Critical => NLog.LogLevel.Fatal,
            LogLevel.None => NLog.LogLevel.Off,
            _ => NLog.LogLevel.Info,
        };
    }
}
