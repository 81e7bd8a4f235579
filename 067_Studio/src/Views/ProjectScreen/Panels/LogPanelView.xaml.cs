using System.Reactive.Disposables;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Panels;

namespace Studio.Views.ProjectScreen.Panels;

/// <summary>The log panel: the run's log entries, one a row.</summary>
public partial class LogPanelView : ReactiveUserControl<LogPanelViewModel>
{
    public LogPanelView()
    {
        InitializeComponent();
        this.WhenActivated(d =>
        {
            this.OneWayBind(ViewModel, vm => vm.Entries, v => v.LogListBox.ItemsSource)
                .DisposeWith(d);
        });
    }
}
