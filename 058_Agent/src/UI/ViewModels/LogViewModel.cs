/*
 * Gathers NLog output into a bindable collection. A LogTarget writes items into a source list, and
 * DynamicData mirrors that list on the UI thread into the read-only Logs collection. The
 * constructor then adds the target to the current NLog configuration, with a rule spanning the
 * levels of the last existing rule, and reconfigures the loggers.
 */
using System;
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;

using DynamicData;

using ReactiveUI;
using ReactiveUI.Fody.Helpers;

using NLog;
using NLog.Common;
using NLog.Config;
using NLog.Targets;

using Agent.Logging;

namespace Agent.UI.ViewModels
{
    public class LogViewModel : ReactiveObject
    {
        private readonly ISourceList<LogItemViewModel> _logSourceList;
        private readonly ReadOnlyObservableCollection<LogItemViewModel> _logsOutputCollection;

        private readonly LoggingConfiguration _currentConfig;

        public ReadOnlyObservableCollection<LogItemViewModel> Logs => _logsOutputCollection;

        [Reactive]
        private Target Target { get; set; }

        public LogViewModel()
        {
            _logSourceList = new SourceList<LogItemViewModel>();
            
            // ObserveOn ensures the bound collection changes only on the UI thread. The
            // subscription is never disposed, so it lives as long as the list does.
            _logSourceList.Connect()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _logsOutputCollection)
                .Subscribe();

            Target = new LogTarget(_logSourceList, "logTarget", "${longdate} ${level} ${message} ${exception}");

            _currentConfig = LogManager.Configuration;
            // Requires at least one rule in the current configuration with at least one enabled
            // level, otherwise the index throws. The first and last entries act as the rule's
            // minimum and maximum level.
            var levels = _currentConfig.LoggingRules[^1].Levels;
            _currentConfig.AddTarget(Target);
            _currentConfig.AddRule(levels[0], levels[^1], Target);

            // Without this call, loggers that already exist keep the old rules and never write to
            // the new target.
            LogManager.ReconfigExistingLoggers();
        }
    }
}
