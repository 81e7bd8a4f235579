/*
 * Exposes two commands that pass work to the view through interactions. ShowWindow hands the main
 * window view model to whatever handles ShowWindowInteraction. ExitApplication runs
 * ExitInteraction and then logs the close. ShowWindow is enabled at start. It then polls on the UI
 * thread every 500 ms until a main window exists, and from then on is enabled only while that
 * window is hidden.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using Agent.Logging;

namespace Agent.UI.ViewModels
{
    public class AppViewModel
    {
        public MainWindowViewModel MainWindowViewModel { get; }

        public Interaction<MainWindowViewModel, Unit> ShowWindowInteraction { get; } = new();
        public Interaction<Unit, Unit> ExitInteraction { get; } = new();

        public ReactiveCommand<Unit, Unit> ShowWindow { get; }
        public ReactiveCommand<Unit, Unit> ExitApplication { get; }

        public AppViewModel(MainWindowViewModel mainWindowViewModel)
        {
            MainWindowViewModel = mainWindowViewModel ?? throw new ArgumentNullException(nameof(mainWindowViewModel));

            // StartWith(true) enables the command before any window exists. Take(1) stops polling
            // at the first non-null window, after which only its IsVisible changes drive the
            // result.
            var windowExists = Observable.Interval(TimeSpan.FromMilliseconds(500), RxApp.MainThreadScheduler)
                .Select(_ => System.Windows.Application.Current.MainWindow)
                .WhereNotNull()
                .Take(1)
                .SelectMany(window => window.WhenAnyValue(w => w.IsVisible, (bool isVisible) => !isVisible))
                .StartWith(true);

            ShowWindow = ReactiveCommand.CreateFromObservable(
                () => ShowWindowInteraction.Handle(MainWindowViewModel),
                windowExists);

            ExitApplication = ReactiveCommand.CreateFromObservable(() => ExitInteraction.Handle(Unit.Default)
                .Do(_ =>
                {
                    // Runs for each value the exit handler emits, so nothing is logged if the
                    // handler never emits.
                    AgentLogger.Info("Application closed");
                }));
        }
    }
}
