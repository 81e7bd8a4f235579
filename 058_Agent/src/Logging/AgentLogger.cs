/*
 * A static facade over one NLog logger named "AgentLogger". The level methods call it directly.
 * Logger wraps the same instance in LogAdapter for code that expects Microsoft.Extensions.Logging,
 * so both routes reach the same targets.
 */
using System;
using Microsoft.Extensions.Logging;

namespace Agent.Logging;

internal static class AgentLogger
{
    /// <summary>
    /// Must stay above Logger: static initializers run in textual order, so LogAdapter would
    /// otherwise receive null.
    /// </summary>
    private static NLog.Logger _logger = NLog.LogManager.GetLogger("AgentLogger");

    internal static ILogger Logger { get; } = new LogAdapter(_logger);


    internal static void Fatal(string message) => _logger.Fatal(message);

    internal static void Fatal(Exception exp) => _logger.Fatal(exp);


    internal static void Error(string message) => _logger.Error(message);

    internal static void Error(Exception exp) => _logger.Error(exp);


    internal static void Warning(string message) => _logger.Warn(message);


    internal static void Info(string message) => _logger.Info(message);


    internal static void Debug(string message) => _logger.Debug(message);


    internal static void Trace(string message) => _logger.Trace(message);
}
