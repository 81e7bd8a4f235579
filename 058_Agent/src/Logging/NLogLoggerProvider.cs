/*
 * Gives every category the same AgentLogger adapter, so category names are ignored and there is
 * nothing to dispose.
 */
using Microsoft.Extensions.Logging;

namespace Agent.Logging;

/// <summary>
/// Поставщик <see cref="NLog.Logger"/>'ов
/// </summary>
public sealed class NLogLoggerProvider : ILoggerProvider
{
    public ILogger CreateLogger(string categoryName)
    {
        return AgentLogger.Logger;
    }

    public void Dispose()
    {
    }
}
