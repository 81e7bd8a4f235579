/*
 * Wraps one log message for display. A null message becomes an empty string, and the NLog level is
 * mapped onto the same-named VALVINOR.Core.Base level.
 */
using ReactiveUI;

namespace Agent.UI.ViewModels
{
    public class LogItemViewModel : ReactiveObject
    {
        public string Message { get; }

        public VALVINOR.Core.Base.LogLevel Level { get; }

        public LogItemViewModel(string message, NLog.LogLevel level)
        {
            Message = message ?? string.Empty;

            // NLog levels are matched by equality in a chain. Any level outside the six listed
            // falls through to Info, the same as an Info entry.
            if (level == NLog.LogLevel.Debug)
                Level = VALVINOR.Core.Base.LogLevel.Debug;
            else if (level == NLog.LogLevel.Error)
                Level = VALVINOR.Core.Base.LogLevel.Error;
            else if (level == NLog.LogLevel.Fatal)
                Level = VALVINOR.Core.Base.LogLevel.Fatal;
            else if (level == NLog.LogLevel.Info)
                Level = VALVINOR.Core.Base.LogLevel.Info;
            else if (level == NLog.LogLevel.Trace)
                Level = VALVINOR.Core.Base.LogLevel.Trace;
            else if (level == NLog.LogLevel.Warn)
                Level = VALVINOR.Core.Base.LogLevel.Warn;
            else
                Level = VALVINOR.Core.Base.LogLevel.Info;
        }
    }
}
