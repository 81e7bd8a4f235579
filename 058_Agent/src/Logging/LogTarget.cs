/*
 * An NLog target that feeds rendered log lines into a DynamicData source list for the UI, newest
 * first, keeping at most 200 entries. Each write renders the event with the target's layout, pairs
 * it with its level in a view model, and trims the oldest entries.
 */
using Agent.UI.ViewModels;
using DynamicData;
using NLog;
using NLog.Targets;

namespace Agent.Logging;

public sealed class LogTarget : TargetWithLayout
{
    private readonly ISourceList<LogItemViewModel> _sourceList;
    private const int LogItemsLimiter = 200;

    public LogTarget(ISourceList<LogItemViewModel> sourceList, string name, string layout)
    {
        _sourceList = sourceList;
        Name = name;
        Layout = layout;
    }

    protected override void Write(LogEventInfo logEvent)
    {
        LogItemViewModel logItem = new(Layout.Render(logEvent), logEvent.Level);

        _sourceList.Edit(edit =>
        {
            _sourceList.Insert(0, logItem);
            if (_sourceList.Count > LogItemsLimiter)
            {
                // The list is newest first, so the excess is cut from the end: at 201 items,
                // excess is 1 and index 200, the oldest, is removed.
                int excess = _sourceList.Count - LogItemsLimiter;
                _sourceList.RemoveRange(_sourceList.Count - excess, excess);
            }
        });
    }
}
